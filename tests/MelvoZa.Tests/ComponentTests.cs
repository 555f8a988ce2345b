using System.Collections.Generic;
using System.Net.Http;
using System.Text.Json;
using System.Threading.Tasks;
using Xunit;

namespace MelvoZa.Tests
{
    /// <summary>
    /// The component dispatcher (/Component) calls MelvoZa.Website.ComponentControls handlers by module and fun:
    /// the organisation search of ComponentClient.
    /// </summary>
    [Collection("server")]
    public class ComponentTests
    {
        private readonly ServerFixture server;

        public ComponentTests(ServerFixture server)
        {
            this.server = server;
        }

        [Fact]
        public async Task SearchFindsUsersDepartmentsAndGroupsAndUnknownFunsAnswerTheError()
        {
            string token = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);

            JsonElement found = await ComponentAsync(("fun", "Search"), ("token", token), ("allowTypes", "User,Dept"), ("searchContent", "admin"), ("topNum", "5"), ("hideAdmin", "false"));
            Assert.Equal("admin", found.GetProperty("UserList")[0].GetProperty("UserLoginName").GetString());
            Assert.Equal(0, found.GetProperty("DeptList").GetArrayLength());
            JsonElement groups = await ComponentAsync(("fun", "Search"), ("token", token), ("allowTypes", "Group"), ("searchContent", "e"), ("topNum", "5"), ("hideEveryone", "1"));
            Assert.DoesNotContain("\"Everyone\"", groups.GetProperty("MemberList").ToString());
            Assert.Contains("\"System administrators\"", groups.GetProperty("MemberList").ToString());

            Assert.Equal(1, (await ComponentAsync(("fun", "NoSuch"), ("token", token))).GetProperty("result").GetInt32());
        }

        private async Task<JsonElement> ComponentAsync(params (string Name, string Value)[] fields)
        {
            var form = new List<KeyValuePair<string, string>> { new KeyValuePair<string, string>("module", "ComponentClient") };
            foreach (var field in fields)
            {
                form.Add(new KeyValuePair<string, string>(field.Name, field.Value));
            }
            HttpResponseMessage response = await server.Client.PostAsync("/Component", new FormUrlEncodedContent(form));
            return JsonDocument.Parse(await response.Content.ReadAsStringAsync()).RootElement;
        }
    }
}
