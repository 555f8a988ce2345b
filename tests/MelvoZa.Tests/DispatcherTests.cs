using System.Collections.Generic;
using System.Net.Http;
using System.Text.Json;
using System.Threading.Tasks;
using Xunit;

namespace MelvoZa.Tests
{
    /// <summary>
    /// WebCore runs the handler that module and fun name and answers its JSON.
    /// </summary>
    [Collection("server")]
    public class DispatcherTests
    {
        private readonly ServerFixture server;

        public DispatcherTests(ServerFixture server)
        {
            this.server = server;
        }

        [Fact]
        public async Task KnownHandlerAnswersItsResult()
        {
            JsonElement result = await PostAsync("/WebCore", new Dictionary<string, string> { { "module", "WebClient" }, { "fun", "GetGlobalInfoForPublish" } });

            Assert.Equal(0, result.GetProperty("result").GetInt32());
            Assert.Equal("/api/auth/login", result.GetProperty("loginPageUrl").GetString());
        }

        [Fact]
        public async Task UnknownFunAnswersTheExceptionResult5701()
        {
            JsonElement result = await PostAsync("/WebCore", new Dictionary<string, string> { { "module", "WebClient" }, { "fun", "NoSuchHandler" } });

            Assert.Equal(5701, result.GetProperty("Exception").GetInt32());
        }

        [Fact]
        public async Task LoadChildrenAnswersItsCodeForABadFolderId()
        {
            JsonElement result = await PostAsync("/WebCore/LoadChildren", new Dictionary<string, string> { { "fId", "not-a-number" }, { "loadType", "1" } });

            Assert.Equal(7, result.GetProperty("result").GetInt32());
        }

        [Fact]
        public async Task ValueCarryingAScriptIsRefusedBeforeAnyHandlerRuns()
        {
            var form = new FormUrlEncodedContent(new Dictionary<string, string> { { "module", "WebClient" }, { "fun", "GetGlobalInfoForPublish" }, { "name", "<script>alert(1)</script>" } });

            HttpResponseMessage response = await server.Client.PostAsync("/WebCore", form);

            Assert.Equal(System.Net.HttpStatusCode.BadRequest, response.StatusCode);
        }

        private async Task<JsonElement> PostAsync(string path, Dictionary<string, string> values)
        {
            HttpResponseMessage response = await server.Client.PostAsync(path, new FormUrlEncodedContent(values));
            return JsonDocument.Parse(await response.Content.ReadAsStringAsync()).RootElement;
        }
    }
}
