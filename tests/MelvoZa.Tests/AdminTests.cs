using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Text.Json;
using System.Threading.Tasks;
using Xunit;

namespace MelvoZa.Tests
{
    /// <summary>
    /// The setup pages for the administrator and the middlewares that serve files.
    /// </summary>
    [Collection("server")]
    public class AdminTests
    {
        private readonly ServerFixture server;

        public AdminTests(ServerFixture server)
        {
            this.server = server;
        }

        [Fact]
        public async Task SetupPageOpensForTheAdministratorOnly()
        {
            string token = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);

            string signedIn = await GetAsync("/Admin/Setup/Index", token);
            string signedOut = await GetAsync("/Admin/Setup/Index", null);

            Assert.Contains("Password strategy", signedIn);
            Assert.DoesNotContain("/api/auth/login", signedIn);
            Assert.Contains("/api/auth/login", signedOut);
        }

        [Fact]
        public async Task PasswordStrategyIsStoredAndReadBack()
        {
            string token = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);
            var request = new HttpRequestMessage(HttpMethod.Post, "/Admin/Setup/SetPasswordStrategy")
            {
                Content = new FormUrlEncodedContent(new Dictionary<string, string> { { "json", "{\"length\":9,\"complicated\":true,\"allowTryTimes\":4}" } }),
            };
            request.Headers.Add("Cookie", "token=" + token);
            await server.Client.SendAsync(request);

            JsonElement strategy = JsonDocument.Parse(await GetAsync("/Admin/Setup/GetPasswordStrategy", token)).RootElement;
            Assert.Equal(9, strategy.GetProperty("length").GetInt32());
            Assert.True(strategy.GetProperty("complicated").GetBoolean());
            Assert.Equal(4, strategy.GetProperty("allowTryTimes").GetInt32());
        }

        [Fact]
        public async Task ControlsRenderTheirOwnViewsOnly()
        {
            string pane = await GetAsync("/Admin/Controls/Index?v=MemberSelectPane", null);
            HttpResponseMessage other = await server.Client.GetAsync("/Admin/Controls/Index?v=/Areas/Admin/Views/Setup/LoginStrategy.cshtml");

            Assert.Contains("member-select-pane", pane);
            Assert.Equal(HttpStatusCode.NotFound, other.StatusCode);
        }

        [Fact]
        public async Task FaviconMiddlewareServesTheIcon()
        {
            HttpResponseMessage response = await server.Client.GetAsync("/favicon.ico");

            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            Assert.Equal("image/x-icon", response.Content.Headers.ContentType.MediaType);
            Assert.NotEmpty(await response.Content.ReadAsByteArrayAsync());
        }

        private async Task<string> GetAsync(string path, string token)
        {
            var request = new HttpRequestMessage(HttpMethod.Get, path);
            if (token != null)
            {
                request.Headers.Add("Cookie", "token=" + token);
            }
            HttpResponseMessage response = await server.Client.SendAsync(request);
            return await response.Content.ReadAsStringAsync();
        }
    }
}
