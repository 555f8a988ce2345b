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
        /// Uploads the content through the temp-file upload to the target ("folderId=1" for a new file of that folder,
        /// "fileId=..&amp;strategy=.." for a new version); returns the file's id.
        /// </summary>
        public async Task<int> UploadAsync(string token, string target, string fileName, byte[] content)
        {
            var form = new MultipartFormDataContent { { new ByteArrayContent(content), "file", fileName } };
            HttpResponseMessage response = await Client.PostAsync($"/upload/tempfile?token={token}&{target}", form);
            return JsonDocument.Parse(await response.Content.ReadAsStringAsync()).RootElement.GetProperty("files")[0].GetProperty("fileId").GetInt32();
        }
    }
}
