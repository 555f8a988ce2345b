using System;
using System.Linq;
using System.Net.Http;
using System.Text.Json;
using System.Threading.Tasks;
using Xunit;

namespace MelvoZa.Tests
{
    /// <summary>
    /// B2: the users page /Admin/User: a user created there signs in with the default password; locked, it is refused.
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
            Assert.Equal(32, userToken.Length);
            Assert.Equal(0, locked.GetProperty("result").GetInt32());
            Assert.Equal("The account is locked.", refused);
        }

        private async Task<JsonElement> AdminAsync(string token, string action, params (string Name, string Value)[] values)
        {
            var request = new HttpRequestMessage(HttpMethod.Post, "/Admin/User/" + action)
            {
                Content = new FormUrlEncodedContent(values.ToDictionary(v => v.Name, v => v.Value))
            };
            request.Headers.Add("Cookie", "token=" + token);
            return JsonDocument.Parse(await (await server.Client.SendAsync(request)).Content.ReadAsStringAsync()).RootElement;
        }
    }
}
