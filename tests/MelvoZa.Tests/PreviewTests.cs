using System;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using Xunit;

namespace MelvoZa.Tests
{
    /// <summary>
    /// The preview of a file (its viewer and the file it reads), and the preview permission answer that the preview
    /// service asks for a file or a file version.
    /// </summary>
    [Collection("server")]
    public class PreviewTests
    {
        private readonly ServerFixture server;

        public PreviewTests(ServerFixture server)
        {
            this.server = server;
        }

        [Fact]
        public async Task PermissionOfAFileAnswersItsGrantedCode()
        {
            string token = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);
            JsonElement upload = await server.UploadAsync(token, 7, Guid.NewGuid().ToString("N") + ".txt", Encoding.UTF8.GetBytes("preview me"));
            int fileId = upload.GetProperty("files")[0].GetProperty("fileId").GetInt32();

            object adminId = await server.ExecuteScalarAsync("SELECT ID FROM UserModel WHERE Account = 'admin'");

            JsonElement granted = await PermissionAsync($"fileId={fileId}&userId={adminId}&gpc=200");
            JsonElement denied = await PermissionAsync($"fileId={fileId}&userId={adminId}&gpc=201");

            Assert.Equal(200, granted.GetProperty("status").GetInt32());
            Assert.True(granted.GetProperty("hasPermission").GetBoolean());
            Assert.Equal(200, denied.GetProperty("status").GetInt32());
            Assert.False(denied.GetProperty("hasPermission").GetBoolean());
        }

        [Fact]
        public async Task PermissionIsNotGrantedToAUserWithoutPreviewRightOnTheFile()
        {
            string token = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);
            int fileId = await UploadAsync(token, ".txt", Encoding.UTF8.GetBytes("private"));
            await server.SignInNewUserAsync();
            object otherId = await server.ExecuteScalarAsync("SELECT ID FROM UserModel ORDER BY IdentityId DESC LIMIT 1");

            JsonElement other = await PermissionAsync($"fileId={fileId}&userId={otherId}&gpc=200");

            Assert.Equal(200, other.GetProperty("status").GetInt32());
            Assert.False(other.GetProperty("hasPermission").GetBoolean());
        }

        [Fact]
        public async Task PermissionRefusesMissingArgumentsAndUnknownFilesOrVersions()
        {
            JsonElement missing = await PermissionAsync("fileId=1&userId=&gpc=200");
            JsonElement noFile = await PermissionAsync("fileId=987654&userId=admin&gpc=200");
            JsonElement noVersion = await PermissionAsync("fileVerid=987654&userId=admin&gpc=200");

            Assert.Equal(412, missing.GetProperty("status").GetInt32());
            Assert.Equal(430, noFile.GetProperty("status").GetInt32());
            Assert.Equal(431, noVersion.GetProperty("status").GetInt32());
            Assert.False(noFile.GetProperty("hasPermission").GetBoolean());
        }

        [Fact]
        public async Task TextFilePreviewServesItsText()
        {
            string token = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);
            int fileId = await UploadAsync(token, ".txt", Encoding.UTF8.GetBytes("first line\nsecond line\n"));

            JsonElement data = (await PreviewParaAsync(token, fileId)).GetProperty("data");

            Assert.Equal("preview/controllers/textviewer/textviewer", data.GetProperty("controller").GetString());
            Assert.Equal("first line\nsecond line\n", await FileTextAsync(data.GetProperty("fileUrl").GetString() + "&pageIndex=1"));
        }

        [Fact]
        public async Task OfficeDocumentIsServedAsPdfOnceItsConversionIsDone()
        {
            string token = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);
            int fileId = await UploadAsync(token, ".rtf", Encoding.ASCII.GetBytes("{\\rtf1 converted document}"));

            JsonElement data = (await PreviewParaAsync(token, fileId)).GetProperty("data");
            Assert.Equal("preview/controllers/status/waittingpreview", data.GetProperty("controller").GetString());
            for (int i = 0; i < 120 && data.GetProperty("controller").GetString() != "preview/controllers/pdfjs/web/viewer"; i++)
            {
                await Task.Delay(500);
                data = (await PreviewParaAsync(token, fileId)).GetProperty("data");
            }

            Assert.StartsWith("%PDF", await FileTextAsync(data.GetProperty("fileUrl").GetString()));
        }

        [Fact]
        public async Task PreviewIsRefusedWithoutPermissionAndForAnUnknownFile()
        {
            string token = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);
            int fileId = await UploadAsync(token, ".txt", Encoding.UTF8.GetBytes("private"));
            string other = await server.SignInNewUserAsync();

            JsonElement refused = await PreviewParaAsync(other, fileId);
            JsonElement unknown = await PreviewParaAsync(token, 987654);

            Assert.Equal("error", refused.GetProperty("status").GetString());
            Assert.False(refused.GetProperty("data").GetProperty("canPreview").GetBoolean());
            Assert.NotEqual("ok", unknown.GetProperty("status").GetString());
        }

        private async Task<int> UploadAsync(string token, string extension, byte[] content)
        {
            JsonElement upload = await server.UploadAsync(token, 7, Guid.NewGuid().ToString("N") + extension, content);
            return upload.GetProperty("files")[0].GetProperty("fileId").GetInt32();
        }

        private async Task<JsonElement> PreviewParaAsync(string token, int fileId)
        {
            return JsonDocument.Parse(await server.Client.GetStringAsync($"/Preview/GetPreviewPara?fileId={fileId}&token={token}")).RootElement;
        }

        /// <summary>
        /// A file address of the preview, read as the preview page does (it names itself as the referrer).
        /// </summary>
        private async Task<string> FileTextAsync(string url)
        {
            var request = new HttpRequestMessage(HttpMethod.Get, new Uri(url).PathAndQuery);
            request.Headers.Referrer = new Uri(server.Client.BaseAddress, "/preview.html");
            HttpResponseMessage response = await server.Client.SendAsync(request);
            return Encoding.UTF8.GetString(await response.Content.ReadAsByteArrayAsync()).TrimStart('\uFEFF');
        }

        private async Task<JsonElement> PermissionAsync(string query)
        {
            HttpResponseMessage response = await server.Client.GetAsync("/Api/Preview/Permission?" + query);
            return JsonDocument.Parse(await response.Content.ReadAsStringAsync()).RootElement;
        }
    }
}
