using System;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using Xunit;

namespace MelvoZa.Tests
{
    /// <summary>
    /// J4: the file endpoints the server gives an online editing server (file info and contents by the access token of
    /// the edit), and the licence that online editing needs.
    /// </summary>
    [Collection("server")]
    public class OnlineEditingTests
    {
        private readonly ServerFixture server;

        public OnlineEditingTests(ServerFixture server)
        {
            this.server = server;
        }

        [Fact]
        public async Task EditingServerReadsTheFileInfoAndContentsOfItsAccessToken()
        {
            (string token, int fileId, int verId) = await UploadAsync("online text");
            string accessToken = AccessToken(token, fileId, verId);

            JsonElement info = JsonDocument.Parse(await server.Client.GetStringAsync($"/wopi/files/{fileId}?access_token={accessToken}")).RootElement;
            string contents = await server.Client.GetStringAsync($"/wopi/files/{fileId}/contents?access_token={accessToken}");

            Assert.Equal(11, info.GetProperty("Size").GetInt64());
            Assert.Equal(verId.ToString(), info.GetProperty("Version").GetString());
            Assert.Equal(Convert.ToBase64String(SHA256.HashData(Encoding.UTF8.GetBytes("online text"))), info.GetProperty("SHA256").GetString());
            Assert.Equal("online text", contents);
            Assert.Equal("", await server.Client.GetStringAsync($"/wopi/files/{fileId}?access_token=notatoken"));
        }

        [Fact]
        public async Task OnlineEditingIsRefusedWithoutItsLicence()
        {
            (string token, int fileId, int verId) = await UploadAsync("sheet");

            HttpResponseMessage response = await server.Client.PostAsync("/OnlineEditing/CheckOOSModify", new FormUrlEncodedContent(new[]
            {
                new System.Collections.Generic.KeyValuePair<string, string>("dataParams", AccessToken(token, fileId, verId)),
                new System.Collections.Generic.KeyValuePair<string, string>("browserPlatform", "1")
            }));
            JsonElement check = JsonDocument.Parse(await response.Content.ReadAsStringAsync()).RootElement;

            // ResultCode.NotSupportPreview: Office Online editing needs the OOS licence module.
            Assert.Equal(14, check.GetProperty("result").GetInt32());
        }

        private async Task<(string, int, int)> UploadAsync(string text)
        {
            string token = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);
            JsonElement file = (await server.UploadAsync(token, 7, Guid.NewGuid().ToString("N") + ".xlsx", Encoding.UTF8.GetBytes(text))).GetProperty("files")[0];
            return (token, file.GetProperty("fileId").GetInt32(), file.GetProperty("fileVerId").GetInt32());
        }

        /// <summary>
        /// The access token the preview hands an editing server: the edit's values as JSON, DES encrypted with the
        /// preview key, in Base64 twice.
        /// </summary>
        private static string AccessToken(string token, int fileId, int verId)
        {
            string json = JsonSerializer.Serialize(new
            {
                Token = token, FileId = fileId, CurrentFileVerId = verId, CanPreview = true, CanEdit = true, CanPrint = true,
                VerifyTime = DateTime.Now, UserAccount = ServerFixture.AdminAccount, RegionId = 1, StorageId = 1, RegionType = 1, StoragePlatform = 1
            });
            using (DES des = DES.Create())
            {
                des.Key = des.IV = Encoding.UTF8.GetBytes("MelvoZa8");
                byte[] data = Encoding.UTF8.GetBytes(json);
                string encrypted = Convert.ToBase64String(des.CreateEncryptor().TransformFinalBlock(data, 0, data.Length));
                return Uri.EscapeDataString(Convert.ToBase64String(Encoding.UTF8.GetBytes(encrypted)));
            }
        }
    }
}
