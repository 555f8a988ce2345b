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

        /// <summary>
        /// Calls a virtual-drive handler (MelvoZa.Website.VDriveControls) through SdkService/InvokeApi and returns its
        /// whole JSON answer; a later field of the same name replaces an earlier one.
        /// </summary>
        public async Task<JsonElement> VDriveAsync(string className, string method, string token, params (string Name, string Value)[] fields)
        {
            var form = new Dictionary<string, string>
            {
                { "outputType", "json" }, { "namespaceName", "MelvoZa.Website.VDriveControls" }, { "className", className }, { "methodName", method }, { "token", token ?? string.Empty },
            };
            foreach (var field in fields)
            {
                form[field.Name] = field.Value;
            }
            HttpResponseMessage response = await Client.PostAsync("/SdkService/InvokeApi", new FormUrlEncodedContent(form));
            return JsonDocument.Parse(await response.Content.ReadAsStringAsync()).RootElement;
        }
    }
}
