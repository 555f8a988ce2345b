using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text.Json;
using System.Threading.Tasks;
using Xunit;

namespace MelvoZa.Tests
{
    /// <summary>
    /// L2: the operations write the sign-in and operation logs, and the log handlers list, filter, page and clear them.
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
        public async Task MyOperationLogListsMySignInAndFiltersByType()
        {
            string token = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);

            JsonElement all = await WebCoreAsync("MyLogOptQueryManager", "LoadLogOperationByCondition", token, ("pageNum", "1"), ("pageSize", "100"), ("optType", ""));
            JsonElement deletes = await WebCoreAsync("MyLogOptQueryManager", "LoadLogOperationByCondition", token, ("pageNum", "1"), ("pageSize", "100"), ("optType", "316"));

            Assert.Equal(0, all.GetProperty("result").GetInt32());
            JsonElement newest = all.GetProperty("logOpteration")[0];
            Assert.Equal(314, newest.GetProperty("OptType").GetInt32());
            Assert.Equal(ServerFixture.AdminAccount, newest.GetProperty("OptSourceName").GetString());
            Assert.True(all.GetProperty("logOpteration").EnumerateArray().All(l => l.GetProperty("UserRealName").GetString() == "admin"));
            Assert.Equal(0, deletes.GetProperty("totalCount").GetInt32());
        }

        [Fact]
        public async Task SignInLogKeepsFailedSignInsFiltersThemAndIsCleared()
        {
            await server.SignInAsync("logtest-nobody", "x");
            await server.SignInAsync(ServerFixture.AdminAccount, "not-the-password");
            string token = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);

            JsonElement page = await WebCoreAsync("LogManager", "LoadLogLoginNameList", token, ("pageNum", "1"), ("pageSize", "1"));
            JsonElement failed = await WebCoreAsync("LogManager", "LogLoginQuery", token, ("pageNum", "1"), ("pageSize", "100"), ("str", "adm;;;1"));
            JsonElement badQuery = await WebCoreAsync("LogManager", "LogLoginQuery", token, ("pageNum", "1"), ("pageSize", "100"), ("str", "adm"));

            Assert.Equal(0, page.GetProperty("list")[0].GetProperty("loginResult").GetInt32());
            Assert.True(page.GetProperty("searchTotalCount").GetInt32() >= 2);
            Assert.Equal(page.GetProperty("searchTotalCount").GetInt32(), page.GetProperty("pageCount").GetInt32());
            Assert.True(failed.GetProperty("list").GetArrayLength() >= 1);
            Assert.True(failed.GetProperty("list").EnumerateArray().All(l => l.GetProperty("loginResult").GetInt32() == 1));
            Assert.Equal(1, badQuery.GetProperty("Exception").GetInt32());

            await server.Client.PostAsync("/Admin/Log/Delete?token=" + token, new FormUrlEncodedContent(new Dictionary<string, string> { { "json", "{\"logType\":[1],\"endDate\":\"2000-01-01\"}" } }));
            Assert.Equal(page.GetProperty("searchTotalCount").GetInt32(), (await WebCoreAsync("LogManager", "LoadLogLoginNameList", token, ("pageNum", "1"), ("pageSize", "1"))).GetProperty("searchTotalCount").GetInt32());
            await server.Client.PostAsync("/Admin/Log/Delete?token=" + token, new FormUrlEncodedContent(new Dictionary<string, string> { { "json", "{\"logType\":[1]}" } }));
            Assert.Equal(0, (await WebCoreAsync("LogManager", "LoadLogLoginNameList", token, ("pageNum", "1"), ("pageSize", "1"))).GetProperty("searchTotalCount").GetInt32());
        }

        private async Task<JsonElement> WebCoreAsync(string module, string fun, string token, params (string Name, string Value)[] fields)
        {
            var form = new Dictionary<string, string> { { "module", module }, { "fun", fun }, { "token", token } };
            foreach (var field in fields)
            {
                form[field.Name] = field.Value;
            }
            HttpResponseMessage response = await server.Client.PostAsync("/WebCore", new FormUrlEncodedContent(form));
            return JsonDocument.Parse(await response.Content.ReadAsStringAsync()).RootElement;
        }
    }
}
