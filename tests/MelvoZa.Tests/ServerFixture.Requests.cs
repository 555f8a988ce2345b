using System.Collections.Generic;
using System.Net.Http;
using System.Text.Json;
using System.Threading.Tasks;

namespace MelvoZa.Tests
{
    public partial class ServerFixture
    {
        /// <summary>
        /// Posts module, fun, token and the fields to the dispatcher and returns its JSON answer.
        /// </summary>
        public async Task<JsonElement> WebCoreAsync(string module, string fun, string token, params (string Name, string Value)[] fields)
        {
            var form = new Dictionary<string, string> { { "module", module }, { "fun", fun }, { "token", token } };
            foreach (var field in fields)
            {
                form[field.Name] = field.Value;
            }
            HttpResponseMessage response = await Client.PostAsync("/WebCore", new FormUrlEncodedContent(form));
            return JsonDocument.Parse(await response.Content.ReadAsStringAsync()).RootElement;
        }
    }
}
