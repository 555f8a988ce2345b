using System;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using Xunit;

namespace MelvoZa.Tests
{
    /// <summary>
    /// J1: the preview permission answer that the preview service asks for a file or a file version.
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

            JsonElement granted = await PermissionAsync($"fileId={fileId}&userId=admin&gpc=200");
            JsonElement denied = await PermissionAsync($"fileId={fileId}&userId=admin&gpc=201");

            Assert.Equal(200, granted.GetProperty("status").GetInt32());
            Assert.True(granted.GetProperty("hasPermission").GetBoolean());
            Assert.Equal(200, denied.GetProperty("status").GetInt32());
            Assert.False(denied.GetProperty("hasPermission").GetBoolean());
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

        private async Task<JsonElement> PermissionAsync(string query)
        {
            HttpResponseMessage response = await server.Client.GetAsync("/Api/Preview/Permission?" + query);
            return JsonDocument.Parse(await response.Content.ReadAsStringAsync()).RootElement;
        }
    }
}
