using System.Collections.Generic;
using System.Net.Http;
using System.Text.Json;
using System.Threading.Tasks;
using Xunit;

namespace MelvoZa.Tests
{
    /// <summary>
    /// Signing in against the stored users, and the token finding its user.
    /// </summary>
    [Collection("server")]
    public class SignInTests
    {
        private readonly ServerFixture server;

        public SignInTests(ServerFixture server)
        {
            this.server = server;
        }

        [Fact]
        public async Task TokenOfTheAdministratorFindsTheCurrentUser()
        {
            string token = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);

            JsonElement result = await WebCoreAsync("GetUserByTokenInPreview", token);
            Assert.Equal(0, result.GetProperty("result").GetInt32());
            Assert.Equal(ServerFixture.AdminAccount, result.GetProperty("userInfo").GetProperty("account").GetString());
        }

        [Fact]
        public async Task WrongPasswordAndUnknownTokenAreRefused()
        {
            string answer = await server.SignInAsync(ServerFixture.AdminAccount, "not-the-password");
            string unknownAccount = await server.SignInAsync("nobody", ServerFixture.AdminPassword);

            Assert.Equal("The account or password is wrong.", answer);
            Assert.Equal("The account does not exist.", unknownAccount);
            JsonElement result = await WebCoreAsync("GetUserByTokenInPreview", "0123456789abcdef0123456789abcdef");
            Assert.Equal(4, result.GetProperty("result").GetInt32());
        }

        private async Task<JsonElement> WebCoreAsync(string fun, string token)
        {
            var form = new FormUrlEncodedContent(new Dictionary<string, string> { { "module", "WebClient" }, { "fun", fun }, { "token", token } });
            HttpResponseMessage response = await server.Client.PostAsync("/WebCore", form);
            return JsonDocument.Parse(await response.Content.ReadAsStringAsync()).RootElement;
        }
    }
}
