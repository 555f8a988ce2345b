using System.Linq;
using System.Net.Http;
using System.Text.Json;
using System.Threading.Tasks;
using Xunit;

namespace MelvoZa.Tests
{
    /// <summary>
    /// The file reports, computed from the files in the database.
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
            int fileId = (await server.UploadAsync(token, 1, "rptchart.txt", new byte[50])).GetProperty("files")[0].GetProperty("fileId").GetInt32();

            JsonElement days = await server.WebCoreAsync("RptSpaceUsedRate", "NewFileSizeInFolderChart", token, ("folderId", "1"), ("tNew", "1"), ("type", "1"));
            JsonElement unknownFolder = await server.WebCoreAsync("RptSpaceUsedRate", "NewFileSizeInFolderChart", token, ("folderId", "999999"), ("tNew", "1"), ("type", "1"));

            JsonElement today = days.GetProperty("fileListChart").EnumerateArray().Last();
            Assert.Contains(fileId, today.GetProperty("NewFileList").EnumerateArray().Select(f => f.GetProperty("fileId").GetInt32()));
            Assert.Equal(today.GetProperty("NewFileListCount").GetInt32().ToString(), today.GetProperty("NewFilePercent").GetString());
            Assert.Equal(0, unknownFolder.GetProperty("fileListChart").GetArrayLength());
        }

        [Fact]
        public async Task UpdateReportCountsTheNewVersionsOfAFile()
        {
            string token = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);
            int fileId = (await server.UploadAsync(token, 1, "rptupdate.txt", new byte[20])).GetProperty("files")[0].GetProperty("fileId").GetInt32();
            foreach (string strategy in new[] { "majorUpgrade", "minorUpgrade" })
            {
                await server.Client.PostAsync($"/upload/tempfile?token={token}&fileId={fileId}&strategy={strategy}&fileName=rptupdate.txt", new ByteArrayContent(new byte[30]));
            }

            JsonElement report = await server.WebCoreAsync("RptFileUpdate", "GetAllRptFileOperationCount", token, ("folderId", "1"), ("recursive", "1"), ("searchString", "rptupdate"));
            JsonElement noFolder = await server.WebCoreAsync("RptFileUpdate", "GetAllRptFileOperationCount", token, ("folderId", "999999"), ("recursive", "1"));

            JsonElement row = Assert.Single(report.GetProperty("resultModel").EnumerateArray());
            Assert.Equal(2, row.GetProperty("UpdateCount").GetInt32());
            Assert.EndsWith("\\rptupdate.txt", row.GetProperty("FileName").GetString());
            Assert.Equal("admin", row.GetProperty("ResentModifPerson").GetString());
            Assert.Equal(0, noFolder.GetProperty("totalCount").GetInt32());
            Assert.True(noFolder.TryGetProperty("IsCountZeroMessage", out _));
        }

        [Fact]
        public async Task UpdateReportOfAFolderWithItsSubFoldersCountsTheFilesBelow()
        {
            string token = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);
            int folderId = (await server.WebCoreAsync("WebClient", "CreateFolder", token, ("parentFolderId", "1"), ("name", "rpt " + System.Guid.NewGuid().ToString("N")))).GetProperty("folder").GetProperty("id").GetInt32();
            int subFolderId = (await server.WebCoreAsync("WebClient", "CreateFolder", token, ("parentFolderId", folderId.ToString()), ("name", "sub"))).GetProperty("folder").GetProperty("id").GetInt32();
            int fileId = (await server.UploadAsync(token, subFolderId, "rptbelow.txt", new byte[5])).GetProperty("files")[0].GetProperty("fileId").GetInt32();
            await server.Client.PostAsync($"/upload/tempfile?token={token}&fileId={fileId}&strategy=minorUpgrade&fileName=rptbelow.txt", new ByteArrayContent(new byte[6]));

            JsonElement report = await server.WebCoreAsync("RptFileUpdate", "GetAllRptFileOperationCount", token, ("folderId", folderId.ToString()), ("recursive", "1"), ("searchString", "rptbelow"));

            Assert.Equal(1, Assert.Single(report.GetProperty("resultModel").EnumerateArray()).GetProperty("UpdateCount").GetInt32());
        }

        [Fact]
        public async Task StatisticsCountTheUploadedFilesByTypeFolderAndDay()
        {
            string token = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);
            await server.UploadAsync(token, 1, "stat.stattest", new byte[70]);

            JsonElement types = await server.WebCoreAsync("StatisticsManager", "GetFileTypeStatistics", token, ("folderId", "1"), ("pageNum", "1"), ("pageSize", "100"), ("isContainChildFolder", "true"));
            JsonElement uploads = await server.WebCoreAsync("StatisticsManager", "GetDownUpladStatiscs", token);
            JsonElement files = await server.WebCoreAsync("StatisticsManager", "GetFolderFileStatiscs", token);
            JsonElement folders = await server.WebCoreAsync("StatisticsManager", "GetFolderByRangeFileCount", token, ("minChildFile", "1"));

            JsonElement type = types.GetProperty("listTypeStatistics").EnumerateArray().Single(t => t.GetProperty("FileExtName").GetString() == ".stattest");
            Assert.Equal(1, type.GetProperty("FileCount").GetInt32());
            Assert.Equal(70, type.GetProperty("FileSize").GetInt64());
            Assert.True(uploads.GetProperty("data").EnumerateArray().Last(d => d.GetProperty("OptType").GetInt32() == 301).GetProperty("Count").GetInt32() >= 1);
            Assert.True(files.GetProperty("data").GetProperty("file").GetProperty("notDeleted").GetInt32() >= 1);
            Assert.Contains(1, folders.GetProperty("folderList").EnumerateArray().Select(f => f.GetProperty("folderId").GetInt32()));
        }

        [Fact]
        public async Task SignInStatisticsCountEachSignInOfTheDay()
        {
            string token = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);
            JsonElement before = await server.WebCoreAsync("StatisticsManager", "GetDalySignLogStatistics", token, ("clientType", "0"));
            await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);
            JsonElement after = await server.WebCoreAsync("StatisticsManager", "GetDalySignLogStatistics", token, ("clientType", "0"));

            int count(JsonElement e) => e.GetProperty("data").EnumerateArray().Last().GetProperty("LoginCount").GetInt32();
            Assert.Equal(count(before) + 1, count(after));
        }
    }
}
