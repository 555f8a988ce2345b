using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using Xunit;

namespace MelvoZa.Tests
{
    /// <summary>
    /// L1: the file reports, computed from the files in the database.
    /// </summary>
    [Collection("server")]
    public class ReportTests
    {
        private readonly ServerFixture server;

        public ReportTests(ServerFixture server)
        {
            this.server = server;
        }

        [Fact]
        public async Task SizeReportListsFilesLargestFirstWithTheirSizes()
        {
            string token = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);
            await server.UploadAsync(token, 1, "rptsize-small.txt", new byte[1200]);
            await server.UploadAsync(token, 1, "rptsize-large.txt", new byte[3000]);

            JsonElement report = await server.WebCoreAsync("RptFileSizeSortManager", "GetAllRptFileSizeSort", token, ("pageNum", "1"), ("pageSize", "10"), ("miniSize", "0"), ("maxSize", "maxValue"), ("fileName", "rptsize"));
            JsonElement large = await server.WebCoreAsync("RptFileSizeSortManager", "GetAllRptFileSizeSort", token, ("pageNum", "1"), ("pageSize", "10"), ("miniSize", "2000"), ("maxSize", "maxValue"), ("fileName", "rptsize"));

            Assert.Equal(0, report.GetProperty("result").GetInt32());
            Assert.Equal(new[] { "rptsize-large.txt", "rptsize-small.txt" }, report.GetProperty("fileList").EnumerateArray().Select(f => f.GetProperty("fileName").GetString()));
            Assert.Equal(new long[] { 3000, 1200 }, report.GetProperty("fileList").EnumerateArray().Select(f => f.GetProperty("fileTotalSize").GetInt64()));
            Assert.Equal("admin(admin)", report.GetProperty("fileList")[0].GetProperty("fileCreateOperator").GetString());
            Assert.Equal(1, large.GetProperty("totalCount").GetInt32());
        }

        [Fact]
        public async Task SizeReportRefusesAnUnknownToken()
        {
            JsonElement report = await server.WebCoreAsync("RptFileSizeSortManager", "GetAllRptFileSizeSort", "0123456789abcdef0123456789abcdef", ("pageNum", "1"), ("pageSize", "10"), ("miniSize", ""), ("maxSize", ""), ("fileName", ""));

            Assert.Equal(1, report.GetProperty("result").GetInt32());
            Assert.Equal(0, report.GetProperty("fileList").GetArrayLength());
        }

        [Fact]
        public async Task NewFilesChartCountsTodaysUploadsOfTheFolder()
        {
            string token = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);
            int fileId = await server.UploadAsync(token, 1, "rptchart.txt", new byte[50]);

            JsonElement days = await server.WebCoreAsync("RptSpaceUsedRate", "NewFileSizeInFolderChart", token, ("folderId", "1"), ("tNew", "1"), ("type", "1"));
            JsonElement unknownFolder = await server.WebCoreAsync("RptSpaceUsedRate", "NewFileSizeInFolderChart", token, ("folderId", "999999"), ("tNew", "1"), ("type", "1"));

            JsonElement today = days.GetProperty("fileListChart").EnumerateArray().Last();
            Assert.Contains(fileId, today.GetProperty("NewFileList").EnumerateArray().Select(f => f.GetProperty("fileId").GetInt32()));
            Assert.Equal(today.GetProperty("NewFileListCount").GetInt32().ToString(), today.GetProperty("NewFilePercent").GetString());
            Assert.Equal(0, unknownFolder.GetProperty("fileListChart").GetArrayLength());
        }
    }
}
