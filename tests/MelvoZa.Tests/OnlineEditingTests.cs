using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using Xunit;

namespace MelvoZa.Tests
{
    /// <summary>
    /// The file endpoints the server gives an online editing server (file info and contents by the access token of
    /// the edit, the lock and the put that save it as a new version, the WebOffice callback), and the licence that online
    /// editing needs.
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
        public async Task EditingServerReadsTheFileAndItsPutMakesANewVersion()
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

            // The put keeps the content as the edit's temporary file; the unlock that ends the edit stores it as a new version.
            Assert.Equal(HttpStatusCode.OK, await WopiAsync($"/wopi/files/{fileId}", "LOCK", accessToken, ""));
            Assert.Equal(HttpStatusCode.OK, await WopiAsync($"/wopi/files/{fileId}/contents", "PUT", accessToken, "edited text"));
            Assert.Equal("edited text", await server.Client.GetStringAsync($"/wopi/files/{fileId}/contents?access_token={accessToken}"));
            Assert.Equal("edited text", await server.Client.GetStringAsync($"/DownLoad/DownloadTempFile?token={token}&fileVerId={verId}&EDoc2EditType=Word"));
            Assert.Equal(HttpStatusCode.Conflict, await WopiAsync($"/wopi/files/{fileId}", "UNLOCK", accessToken, "", "another lock"));
            Assert.Equal(HttpStatusCode.OK, await WopiAsync($"/wopi/files/{fileId}", "UNLOCK", accessToken, ""));
            Assert.NotEqual(verId, Convert.ToInt32(await server.ExecuteScalarAsync($"select FileLastVerId from DmsFile where FileId = {fileId}")));
            Assert.Equal("edited text", Encoding.UTF8.GetString(await server.DownloadAsync(token, fileId)));
        }

        [Fact]
        public async Task WebOfficeCallbackSavesTheEditedFileAsANewVersion()
        {
            (string token, int fileId, int verId) = await UploadAsync("before");
            (_, int sourceId, int sourceVerId) = await UploadAsync("after the edit");
            string dataParams = Encrypt(JsonSerializer.Serialize(new
            {
                Token = token, VerifyTime = DateTime.Now, UserInfo = new { Account = ServerFixture.AdminAccount, UserId = 2 },
                RegionInfo = new { RegionId = 1, RegionType = 1, StorageId = 1, StoragePlatform = 1 },
                FileInfo = new { FileId = fileId, CurrentFileVerId = verId, FileLastVerId = verId, CanPreview = true, CanEdit = true }
            }));
            // The editing server sends the address it serves the edited file at (here the other file's contents).
            string url = new Uri(server.Client.BaseAddress, $"/wopi/files/{sourceId}/contents?access_token={AccessToken(token, sourceId, sourceVerId)}").ToString();

            HttpResponseMessage response = await server.Client.PostAsync($"/WebOffice/SaveFile?dataParams={Uri.EscapeDataString(dataParams)}",
                new StringContent(JsonSerializer.Serialize(new { status = 2, url }), Encoding.UTF8, "application/json"));

            Assert.Equal("{\"error\":0}", await response.Content.ReadAsStringAsync());
            Assert.Equal("after the edit", Encoding.UTF8.GetString(await server.DownloadAsync(token, fileId)));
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

        [Fact]
        public async Task ForceSaveIsSentToNoAddressButTheEditingServers()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            Task<TcpClient> called = listener.AcceptTcpClientAsync();
            Task<HttpResponseMessage> sent = server.Client.PostAsync("/WebOffice/SendForceSaveMsg", new FormUrlEncodedContent(new Dictionary<string, string>
            {
                { "webofficeUrl", "http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port }, { "fileKey", "1" },
            }));

            Task first = await Task.WhenAny(called, sent);
            if (first == called)
            {
                (await called).Dispose();
            }
            await sent;
            listener.Stop();

            Assert.Same(sent, first);
        }

        private async Task<(string, int, int)> UploadAsync(string text)
        {
            string token = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);
            JsonElement file = (await server.UploadAsync(token, 7, Guid.NewGuid().ToString("N") + ".xlsx", Encoding.UTF8.GetBytes(text))).GetProperty("files")[0];
            return (token, file.GetProperty("fileId").GetInt32(), file.GetProperty("fileVerId").GetInt32());
        }

        /// <summary>
        /// The access token the preview hands an editing server (for the file being edited online, state 7): the edit's values as JSON, DES encrypted with the
        /// preview key, in Base64 twice.
        /// </summary>
        private static string AccessToken(string token, int fileId, int verId)
        {
            return Uri.EscapeDataString(Encrypt(JsonSerializer.Serialize(new
            {
                Token = token, FileId = fileId, CurrentFileVerId = verId, CanPreview = true, CanEdit = true, CanPrint = true, FileState = 7,
                VerifyTime = DateTime.Now, UserAccount = ServerFixture.AdminAccount, RegionId = 1, StorageId = 1, RegionType = 1, StoragePlatform = 1
            })));
        }

        /// <summary>
        /// The edit's values as the preview hands them on: DES encrypted with the preview key, in Base64 twice.
        /// </summary>
        private static string Encrypt(string json)
        {
            using (DES des = DES.Create())
            {
                des.Key = des.IV = Encoding.UTF8.GetBytes("MelvoZa8");
                byte[] data = Encoding.UTF8.GetBytes(json);
                string encrypted = Convert.ToBase64String(des.CreateEncryptor().TransformFinalBlock(data, 0, data.Length));
                return Convert.ToBase64String(Encoding.UTF8.GetBytes(encrypted));
            }
        }

        /// <summary>
        /// A WOPI call of the editing server (X-WOPI-Override) with its lock; answers the status.
        /// </summary>
        private async Task<HttpStatusCode> WopiAsync(string path, string operation, string accessToken, string body, string lockValue = "edit lock")
        {
            var request = new HttpRequestMessage(HttpMethod.Post, $"{path}?access_token={accessToken}") { Content = new StringContent(body) };
            request.Headers.Add("X-WOPI-Override", operation);
            request.Headers.Add("X-WOPI-Lock", lockValue);
            return (await server.Client.SendAsync(request)).StatusCode;
        }
    }
}
