using System;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using Xunit;

namespace MelvoZa.Tests
{
    /// <summary>
    /// A file made from a template in a folder: the template found by its type, its content, and the code its
    /// rules add to the name.
    /// </summary>
    [Collection("server")]
    public class FileFromTemplateTests
    {
        private readonly ServerFixture server;

        public FileFromTemplateTests(ServerFixture server)
        {
            this.server = server;
        }

        [Fact]
        public async Task FileMadeFromATemplateHasItsContentAndTakesItsCode()
        {
            string token = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);
            string type = "t" + Guid.NewGuid().ToString("N").Substring(0, 6);
            JsonElement uploaded = await server.UploadAsync(token, 1, "template." + type, Encoding.UTF8.GetBytes("template body"));
            int templateId = uploaded.GetProperty("files")[0].GetProperty("fileId").GetInt32();
            await server.WebCoreAsync("FileManager", "SetFileTemplateCodeGenRules", token, ("fileId", templateId.ToString()), ("tempCodeGenRules", "[{\"part\":\"-A\"},{\"part\":\"7\"}]"));
            JsonElement folder = await server.WebCoreAsync("WebClient", "CreateFolder", token, ("name", "From template " + type), ("parentFolderId", "1"));
            string folderId = folder.GetProperty("folder").GetProperty("id").GetInt32().ToString();

            JsonElement made = await server.WebCoreAsync("WebClient", "CreateFileFromTemplate", token, ("folderId", folderId), ("fileName", "new." + type), ("type", type));
            int fileId = made.GetProperty("fileId").GetInt32();
            Assert.Equal("template body", Encoding.UTF8.GetString(await server.DownloadAsync(token, fileId)));
            JsonElement again = await server.WebCoreAsync("WebClient", "CreateFileFromTemplate", token, ("folderId", folderId), ("fileName", "new." + type), ("templateFileId", templateId.ToString()));
            Assert.False(again.TryGetProperty("fileId", out _));

            JsonElement renamed = await server.WebCoreAsync("WebClient", "CreateFileRename", token, ("fileId", fileId.ToString()), ("fileName", "report." + type), ("templateFileId", templateId.ToString()));
            Assert.Equal(0, renamed.GetProperty("result").GetInt32());
            JsonElement file = await server.WebCoreAsync("FileManager", "GetFileById", token, ("fileId", fileId.ToString()));
            Assert.Equal("report-A7." + type, file.GetProperty("file").GetProperty("FileName").GetString());
        }
    }
}
