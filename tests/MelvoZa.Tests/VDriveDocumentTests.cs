using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using Xunit;

namespace MelvoZa.Tests
{
    /// <summary>
    /// The virtual-drive client's file and document handlers (VDriveControls FileManager and DocumentManager),
    /// called through the SDK service dispatcher.
    /// </summary>
    [Collection("server")]
    public class VDriveDocumentTests
    {
        private readonly ServerFixture server;

        public VDriveDocumentTests(ServerFixture server)
        {
            this.server = server;
        }

        [Fact]
        public async Task FileInfoAnswersTheFileAndABadIdIsNotFound()
        {
            string admin = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);
            int folderId = await CreateFolderAsync(admin);
            int fileId = await UploadAsync(admin, folderId, "first.txt");
            await UploadAsync(admin, folderId, "second.txt");

            JsonElement file = await InvokeAsync("FileManager", "GetFileById", admin, ("fileId", fileId.ToString()));
            JsonElement missing = await InvokeAsync("FileManager", "GetFileById", admin, ("fileId", "999999"));

            Assert.Equal(0, file.GetProperty("ResultCode").GetInt32());
            Assert.Equal("first.txt", file.GetProperty("FileName").GetString());
            Assert.Equal(folderId, file.GetProperty("ParentFolderId").GetInt32());
            Assert.Equal(601, missing.GetProperty("ResultCode").GetInt32());
        }

        private async Task<int> CreateFolderAsync(string token)
        {
            JsonElement folder = await server.WebCoreAsync("WebClient", "CreateFolder", token, ("parentFolderId", "1"), ("name", "VDrive " + Guid.NewGuid().ToString("N")));
            return folder.GetProperty("folder").GetProperty("id").GetInt32();
        }

        private async Task<int> UploadAsync(string token, int folderId, string fileName)
        {
            JsonElement upload = await server.UploadAsync(token, folderId, fileName, Encoding.UTF8.GetBytes(fileName));
            return upload.GetProperty("files")[0].GetProperty("fileId").GetInt32();
        }

        /// <summary>
        /// Calls a virtual-drive handler through SdkService/InvokeApi; answers the JSON it puts under "Result".
        /// </summary>
        private async Task<JsonElement> InvokeAsync(string className, string methodName, string token, params (string Name, string Value)[] fields)
        {
            var form = new Dictionary<string, string>
            {
                { "outputType", "json" }, { "namespaceName", "MelvoZa.Website.VDriveControls" }, { "className", className }, { "methodName", methodName }, { "token", token },
            };
            foreach ((string name, string value) in fields)
            {
                form[name] = value;
            }
            string answer = await (await server.Client.PostAsync("/SdkService/InvokeApi", new FormUrlEncodedContent(form))).Content.ReadAsStringAsync();
            return JsonDocument.Parse(JsonDocument.Parse(answer).RootElement.GetProperty("Result").GetString()).RootElement;
        }
    }
}
