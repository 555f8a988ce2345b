using System;
using System.Linq;
using System.Net.Http;
using System.Text.Json;
using System.Threading.Tasks;
using Xunit;

namespace MelvoZa.Tests
{
    /// <summary>
    /// The users page /Admin/User: a user created there signs in with the default password; locked, it is refused;
    /// sharing and sending out set there are listed with the user.
    /// </summary>
    [Collection("server")]
    public class UserAdminTests
    {
        private readonly ServerFixture server;

        public UserAdminTests(ServerFixture server)
        {
            this.server = server;
        }

        [Fact]
        public async Task AUserCreatedOnThePageSignsInAndIsRefusedOnceLocked()
        {
            await server.ExecuteAsync("REPLACE INTO DmsInstanceCfg (CfgName, CfgValue) VALUES ('passwordStrategy', '{\"DefaultPassword\":\"Start@2026\"}')");
            string token = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);
            string positionId = (string)await server.ExecuteScalarAsync("SELECT MainPositionId FROM UserModel WHERE Account = 'admin'");
            string account = "page" + Guid.NewGuid().ToString("N").Substring(0, 6);
            string Json(string name) => "{\"name\":\"" + name + "\",\"account\":\"" + account + "\",\"positions\":[{\"positionId\":\"" + positionId + "\",\"main\":true}]}";

            JsonElement emptyName = await AdminAsync(token, "Create", ("json", Json("")));
            JsonElement created = await AdminAsync(token, "Create", ("json", Json("Page User")));
            string userToken = await server.SignInAsync(account, "Start@2026");
            string userId = created.GetProperty("data").GetProperty("id").GetString();
            JsonElement locked = await AdminAsync(token, "ToggleStatus", ("userIds", userId), ("status", "0"));
            string refused = await server.SignInAsync(account, "Start@2026");

            Assert.Equal(1, emptyName.GetProperty("result").GetInt32());
            Assert.Equal(0, created.GetProperty("result").GetInt32());
            Assert.NotNull(created.GetProperty("data").GetProperty("mainDepartmentName").GetString());
            Assert.Equal(32, userToken.Length);
            Assert.Equal(0, locked.GetProperty("result").GetInt32());
            Assert.Equal("The account is locked.", refused);
        }

        [Fact]
        public async Task SharingAndSendingOutSetOnThePageAreListedWithTheUser()
        {
            string token = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);
            string name = "Space" + Guid.NewGuid().ToString("N").Substring(0, 6);
            int department = (await server.WebCoreAsync("OrgnizationManager", "InsertDepartment", token, ("ParentDeptId", "1"), ("name", name), ("level", "0")))
                .GetProperty("department").GetProperty("id").GetInt32();
            int user = (await server.WebCoreAsync("OrgnizationManager", "InsertUser", token, ("departmentId", department.ToString()), ("loginName", name.ToLowerInvariant()), ("userRealName", name), ("folderMaxSize", "0")))
                .GetProperty("user").GetProperty("id").GetInt32();
            string departmentId = (string)await server.ExecuteScalarAsync("SELECT ID FROM DepartmentModel WHERE IdentityId = " + department);

            JsonElement share = await AdminAsync(token, "SetShare", ("userIds", user.ToString()), ("Type", "IsShare"), ("Share", "0"));
            JsonElement unknownType = await AdminAsync(token, "SetOutgoning", ("UserIds", user.ToString()), ("Type", "IsPrint"), ("OutGoing", "0"));
            JsonElement listed = await AdminAsync(token, "/Admin/Org/GetStrategyUsers", ("orgId", departmentId), ("orgType", "2"), ("page", "1"), ("rows", "10"), ("sort", "account"), ("order", "asc"));

            Assert.Equal(0, share.GetProperty("result").GetInt32());
            Assert.Equal(1, unknownType.GetProperty("result").GetInt32());
            JsonElement row = Assert.Single(listed.GetProperty("rows").EnumerateArray());
            Assert.False(row.GetProperty("IsShare").GetBoolean());
            Assert.True(row.GetProperty("IsOutgoing").GetBoolean());
        }

        private async Task<JsonElement> AdminAsync(string token, string action, params (string Name, string Value)[] values)
        {
            var request = new HttpRequestMessage(HttpMethod.Post, action.StartsWith("/") ? action : "/Admin/User/" + action)
            {
                Content = new FormUrlEncodedContent(values.ToDictionary(v => v.Name, v => v.Value))
            };
            request.Headers.Add("Cookie", "token=" + token);
            return JsonDocument.Parse(await (await server.Client.SendAsync(request)).Content.ReadAsStringAsync()).RootElement;
        }
    }
}
