using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Text.Json;
using System.Threading.Tasks;
using Xunit;

namespace MelvoZa.Tests
{
    /// <summary>
    /// The SDK service dispatcher (SdkService/InvokeApi) calls a website handler by namespace, class and method and
    /// answers its result as JSON or XML; the Swagger export of the SDK documentation needs the SDK licence.
    /// </summary>
    [Collection("server")]
    public class SdkServiceTests
    {
        private readonly ServerFixture server;

        public SdkServiceTests(ServerFixture server)
        {
            this.server = server;
        }

        [Fact]
        public async Task InvokeApiCallsTheHandlerAndAnswersJsonOrXml()
        {
            string token = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);

            Assert.Equal(0, JsonDocument.Parse(await InvokeAsync("json", token)).RootElement.GetProperty("result").GetInt32());
            Assert.StartsWith("<root><result>0</result>", await InvokeAsync("xml", token));
            Assert.Equal(4, JsonDocument.Parse(await InvokeAsync("json", "wrong")).RootElement.GetProperty("result").GetInt32());
        }

        [Fact]
        public async Task SwaggerExportSendsOthersToSignInAndAnswersTheAdministratorUnlicensed()
        {
            string token = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);

            foreach (string path in new[] { "/Swaggers/Export?type=.docx&version=v1", "/Swaggers/ExportPage?version=v1" })
            {
                HttpResponseMessage anonymous = await server.Client.GetAsync(path);
                Assert.Equal(HttpStatusCode.Redirect, anonymous.StatusCode);
                Assert.Equal("/index.html", anonymous.Headers.Location.OriginalString);

                var request = new HttpRequestMessage(HttpMethod.Get, path);
                request.Headers.Add("Cookie", "token=" + token);
                HttpResponseMessage admin = await server.Client.SendAsync(request);
                Assert.Equal("text/html", admin.Content.Headers.ContentType.MediaType);
                Assert.StartsWith("<script>window.location.href=", await admin.Content.ReadAsStringAsync());
            }
        }

        private async Task<string> InvokeAsync(string outputType, string token)
        {
            var form = new FormUrlEncodedContent(new Dictionary<string, string>
            {
                { "outputType", outputType }, { "namespaceName", "MelvoZa.Website.WebControls" }, { "className", "WebClient" }, { "methodName", "GetUserByTokenInPreview" }, { "token", token },
            });
            return await (await server.Client.PostAsync("/SdkService/InvokeApi", form)).Content.ReadAsStringAsync();
        }
    }
}
