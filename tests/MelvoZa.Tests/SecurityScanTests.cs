using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using Xunit;

namespace MelvoZa.Tests
{
    /// <summary>
    /// The security scan's report and its local controls.
    /// </summary>
    [Collection("server")]
    public class SecurityScanTests
    {
        private readonly ServerFixture server;

        public SecurityScanTests(ServerFixture server)
        {
            this.server = server;
        }

        [Fact]
        public async Task ReportListsThePostedScan()
        {
            string token = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);
            int fileId = await IsolationTests.UploadAsync(server, token);
            await WebCore.PostAsync(server, token, "module", "IsolatedManager", "fun", "PostAntivirusResult", "antivirusResult", "[{\"FileId\":" + fileId + ",\"Status\":1,\"Reason\":\"Eicar\"}]");

            JsonElement report = await WebCore.PostAsync(server, token, "module", "RptSafetyScanManager", "fun", "GetSafetyScanOperationCount", "ip", ServerFixture.AdminAccount, "pageNumber", "1", "pageSize", "1000");
            JsonElement nobody = await WebCore.PostAsync(server, token, "module", "RptSafetyScanManager", "fun", "GetSafetyScanOperationCount", "ip", "no-such-account");

            JsonElement scan = report.GetProperty("data").EnumerateArray().Single(r => r.GetProperty("FileId").GetInt32() == fileId);
            Assert.Equal("Eicar", scan.GetProperty("Reason").GetString());
            Assert.True(scan.GetProperty("IsIsolated").GetBoolean());
            Assert.Equal(0, nobody.GetProperty("totalCount").GetInt32());
        }

        [Fact]
        public async Task SecondLocalControlForAUserIsRefused()
        {
            string token = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);
            string[] control = { "module", "WebClient", "fun", "AddLocalControl", "UserScope", "{\"userIds\":\"1\"}", "AllowAccessPaths", "D:\\", "AllowAccessProcess", "excel.exe", "DisallowedAccessType", "print" };

            await WebCore.PostAsync(server, token, control);
            JsonElement second = await WebCore.PostAsync(server, token, control);
            JsonElement list = await WebCore.PostAsync(server, token, "module", "WebClient", "fun", "GetLocalControlList", "pageNum", "1", "pageSize", "100");

            Assert.True(second.GetProperty("result").GetBoolean());
            Assert.Single(list.GetProperty("scanLocals").EnumerateArray(), c => c.GetProperty("UserScope").GetString() == "{\"userIds\":\"1\"}");
        }
    }
}
