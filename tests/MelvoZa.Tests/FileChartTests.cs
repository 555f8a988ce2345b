using System;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using Xunit;

namespace MelvoZa.Tests
{
    /// <summary>
    /// The new-files charts of a folder, from the file index (date histogram, SQL count) and from the database.
    /// </summary>
    [Collection("server")]
    public class FileChartTests
    {
        private readonly ServerFixture server;

        public FileChartTests(ServerFixture server)
        {
            this.server = server;
        }

        [Fact]
        public async Task NewFilesChartCountsTodaysFilesOfTheFolderTreeAndTheirSizeAndCarriesThemForward()
        {
            string token = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);
            JsonElement created = await server.WebCoreAsync("WebClient", "CreateFolder", token, ("parentFolderId", "1"), ("name", "chart " + Guid.NewGuid().ToString("N")));
            int folderId = created.GetProperty("folder").GetProperty("id").GetInt32();
            await server.UploadAsync(token, folderId, "c1.txt", new byte[11]);
            int subfolderId = (await server.WebCoreAsync("WebClient", "CreateFolder", token, ("parentFolderId", folderId.ToString()), ("name", "sub"))).GetProperty("folder").GetProperty("id").GetInt32();
            await server.UploadAsync(token, subfolderId, "c2.txt", new byte[25]);
            string tomorrow = DateTime.Now.AddDays(1).ToString("yyyy-MM-dd");

            JsonElement week = await server.WebCoreAsync("RptfileChart", "NewFilesInFolderChart", token, ("folderId", folderId.ToString()), ("tNew", "1"), ("type", "1"));
            JsonElement later = await server.WebCoreAsync("RptfileChart", "NewFilesInFolderChart", token, ("folderId", folderId.ToString()), ("tNew", ""), ("startTime", tomorrow), ("endTime", DateTime.Now.AddDays(3).ToString("yyyy-MM-dd")), ("type", "1"));
            JsonElement list = await server.WebCoreAsync("RptfileChart", "GetFileListOfFileChart", token, ("folderId", folderId.ToString()), ("startTime", DateTime.Now.ToString("yyyy-MM-dd")), ("endTime", tomorrow), ("pageIndex", "1"), ("pageSize", "1"));
            JsonElement counts = await server.WebCoreAsync("RptfileChart", "NewFilesInPubRootChart", token, ("IDS", folderId.ToString()), ("newType", "3"), ("optTimeEnd", ""), ("optTimeStart", ""));

            JsonElement[] days = week.GetProperty("fileListChart").EnumerateArray().ToArray();
            Assert.Equal(8, days.Length);
            Assert.All(days.Take(7), d => Assert.Equal(0, d.GetProperty("NewFilePercent").GetInt32()));
            Assert.Equal(2, days[7].GetProperty("NewFilePercent").GetInt32());
            Assert.Equal("36", days[7].GetProperty("FileSize").GetString());
            JsonElement[] next = later.GetProperty("fileListChart").EnumerateArray().ToArray();
            Assert.Equal(3, next.Length);
            Assert.All(next, d => Assert.Equal(2, d.GetProperty("FilePercent").GetInt32()));
            Assert.Equal(2, counts.GetProperty("fileListChart")[0].GetProperty("NewFileListCount").GetInt32());
            Assert.Equal(2, counts.GetProperty("fileListChart")[0].GetProperty("FileCount").GetInt32());
            Assert.Equal(2, list.GetProperty("totalCount").GetInt32());
            Assert.Equal("c1.txt", list.GetProperty("fileList")[0].GetProperty("FileName").GetString());
            Assert.NotEqual(0, list.GetProperty("fileList")[0].GetProperty("currentUserPerm").GetInt32());
        }
    }
}
