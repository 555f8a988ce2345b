using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text.Json;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xunit;

namespace MelvoZa.Tests
{
    /// <summary>
    /// The operations write the sign-in and operation logs, and the log handlers list, filter, page and clear them.
    /// </summary>
    [Collection("server")]
    public class LogTests
    {
        private readonly ServerFixture server;

        public LogTests(ServerFixture server)
        {
            this.server = server;
        }

        [Fact]
        public async Task MyOperationLogListsMySignInUploadAndDeleteAndFiltersByType()
        {
            DateTimeOffset start = DateTimeOffset.Now.AddSeconds(-1);
            string token = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);
            int fileId = (await server.UploadAsync(token, 1, "logtest.txt", new byte[10])).GetProperty("files")[0].GetProperty("fileId").GetInt32();
            await server.WebCoreAsync("WebClient", "DeleteFolderFiles", token, ("files", fileId.ToString()));

            JsonElement all = await server.WebCoreAsync("MyLogOptQueryManager", "LoadLogOperationByCondition", token, ("pageNum", "1"), ("pageSize", "3"), ("optType", ""));
            JsonElement deletes = await server.WebCoreAsync("MyLogOptQueryManager", "LoadLogOperationByCondition", token, ("pageNum", "1"), ("pageSize", "100"), ("optType", "316"), ("sourceName", "logtest"));

            Assert.Equal(0, all.GetProperty("result").GetInt32());
            JsonElement[] newest = all.GetProperty("logOpteration").EnumerateArray().ToArray();
            Assert.Equal(new[] { 316, 301, 340 }, newest.Select(l => l.GetProperty("OptType").GetInt32()));
            Assert.Equal(new[] { "logtest.txt", "logtest.txt", ServerFixture.AdminAccount }, newest.Select(l => l.GetProperty("OptSourceName").GetString()));
            Assert.Equal(fileId, newest[0].GetProperty("OptSourceId").GetInt32());
            Assert.All(newest, l => Assert.InRange(DateTimeOffset.FromUnixTimeMilliseconds(long.Parse(Regex.Match(l.GetProperty("OptTime").GetString(), @"\d+").Value)), start, DateTimeOffset.Now.AddSeconds(1)));
            Assert.Equal(1, deletes.GetProperty("totalCount").GetInt32());
            Assert.Equal(316, deletes.GetProperty("logOpteration")[0].GetProperty("OptType").GetInt32());
        }

        [Fact]
        public async Task SignInLogKeepsFailedSignInsFiltersThemAndIsCleared()
        {
            await server.SignInAsync("logtest-nobody", "x");
            await server.SignInAsync(ServerFixture.AdminAccount, "not-the-password");
            string token = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);

            JsonElement page = await server.WebCoreAsync("LogManager", "LoadLogLoginNameList", token, ("pageNum", "1"), ("pageSize", "1"));
            JsonElement failed = await server.WebCoreAsync("LogManager", "LogLoginQuery", token, ("pageNum", "1"), ("pageSize", "100"), ("str", "adm;;;1"));
            JsonElement badQuery = await server.WebCoreAsync("LogManager", "LogLoginQuery", token, ("pageNum", "1"), ("pageSize", "100"), ("str", "adm"));

            Assert.Equal(0, page.GetProperty("list")[0].GetProperty("loginResult").GetInt32());
            Assert.True(page.GetProperty("searchTotalCount").GetInt32() >= 2);
            Assert.Equal(page.GetProperty("searchTotalCount").GetInt32(), page.GetProperty("pageCount").GetInt32());
            Assert.True(failed.GetProperty("list").GetArrayLength() >= 1);
            Assert.True(failed.GetProperty("list").EnumerateArray().All(l => l.GetProperty("loginResult").GetInt32() == 1));
            Assert.Equal(1, badQuery.GetProperty("Exception").GetInt32());

            await server.Client.PostAsync("/Admin/Log/Delete?token=" + token, new FormUrlEncodedContent(new Dictionary<string, string> { { "json", "{\"logType\":[1],\"endDate\":\"2000-01-01\"}" } }));
            Assert.Equal(page.GetProperty("searchTotalCount").GetInt32(), (await server.WebCoreAsync("LogManager", "LoadLogLoginNameList", token, ("pageNum", "1"), ("pageSize", "1"))).GetProperty("searchTotalCount").GetInt32());
            await server.Client.PostAsync("/Admin/Log/Delete?token=" + token, new FormUrlEncodedContent(new Dictionary<string, string> { { "json", "{\"logType\":[1]}" } }));
            Assert.Equal(0, (await server.WebCoreAsync("LogManager", "LoadLogLoginNameList", token, ("pageNum", "1"), ("pageSize", "1"))).GetProperty("searchTotalCount").GetInt32());
        }

        [Fact]
        public async Task AdministrationLogListsANavigationChangeByModuleAndName()
        {
            string token = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);
            await server.WebCoreAsync("SystemManager", "editNavActivity", token, ("id", "999999"));

            JsonElement logs = await server.WebCoreAsync("LogManager", "GetManagerOptLogs", token, ("moduleName", "UIConfiguration"), ("pageNum", "1"), ("pageSize", "10"));
            JsonElement byOther = await server.WebCoreAsync("LogManager", "GetManagerOptLogs", token, ("moduleName", "UIConfiguration"), ("User_RealName", "nobody"));

            JsonElement newest = logs.GetProperty("logs")[0];
            Assert.Equal("Add", newest.GetProperty("Opt_Type").GetString());
            Assert.Equal("admin", newest.GetProperty("User_RealName").GetString());
            Assert.StartsWith("默认:(ID为：0,名称为:NotConfig)", newest.GetProperty("Opt_Desc").GetString());
            Assert.Equal(0, byOther.GetProperty("searchTotalCount").GetInt32());
        }

        [Fact]
        public async Task AuditFilesListsTheFilesHeldInAnAuditUntilReleased()
        {
            string token = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);
            int fileId = (await server.UploadAsync(token, 1, "audited.txt", new byte[5])).GetProperty("files")[0].GetProperty("fileId").GetInt32();
            await server.ExecuteAsync($"UPDATE DmsFile SET FileCurrentOperatorId = 2, FileCurrentOperatorName = 'admin' WHERE FileId = {fileId}");

            JsonElement held = await server.WebCoreAsync("AdminAllAuditFilesManager", "GetAllAuditFileList", token, ("pageNum", "1"), ("pageSize", "100"));
            await server.WebCoreAsync("AdminAllAuditFilesManager", "ChangeAuditFile", token, ("fileIds", fileId.ToString()));
            JsonElement released = await server.WebCoreAsync("AdminAllAuditFilesManager", "GetAllAuditFileList", token, ("pageNum", "1"), ("pageSize", "100"));

            JsonElement file = held.GetProperty("files").EnumerateArray().Single(f => f.GetProperty("id").GetInt32() == fileId);
            Assert.Equal("admin", file.GetProperty("currentOperator").GetString());
            Assert.Equal(5, file.GetProperty("size").GetInt64());
            Assert.DoesNotContain(fileId, released.GetProperty("files").EnumerateArray().Select(f => f.GetProperty("id").GetInt32()));
        }

        [Fact]
        public async Task DownloadIsWrittenToMyOperationLog()
        {
            string token = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);
            int fileId = (await server.UploadAsync(token, 1, "logdownload.txt", new byte[8])).GetProperty("files")[0].GetProperty("fileId").GetInt32();
            HttpResponseMessage check = await server.Client.PostAsync($"/DownLoad/DownLoadCheck?token={token}", new FormUrlEncodedContent(new Dictionary<string, string> { { "fileIds", fileId.ToString() } }));
            string hash = JsonDocument.Parse(await check.Content.ReadAsStringAsync()).RootElement.GetProperty("RegionHash").GetString();
            HttpResponseMessage download = await server.Client.PostAsync($"/DownLoad?regionHash={Uri.EscapeDataString(hash)}&token={token}", new FormUrlEncodedContent(new Dictionary<string, string> { { "async", "false" } }));

            Assert.Equal(8, (await download.Content.ReadAsByteArrayAsync()).Length);
            JsonElement downloads = default;
            for (int i = 0; i < 20 && (i == 0 || downloads.GetProperty("totalCount").GetInt32() == 0); i++)
            {
                await Task.Delay(i == 0 ? 0 : 250);
                downloads = await server.WebCoreAsync("MyLogOptQueryManager", "LoadLogOperationByCondition", token, ("pageNum", "1"), ("pageSize", "10"), ("optType", "314"), ("sourceName", "logdownload"));
            }

            Assert.Equal(1, downloads.GetProperty("totalCount").GetInt32());
            Assert.Equal(fileId, downloads.GetProperty("logOpteration")[0].GetProperty("OptSourceId").GetInt32());
        }
    }
}
