using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using Xunit;

namespace MelvoZa.Tests
{
    /// <summary>
    /// I3: a share's link (its code) downloads its file without sign-in while the share runs; a link with a password
    /// opens with it only.
    /// </summary>
    [Collection("server")]
    public class ShareTests
    {
        private readonly ServerFixture server;

        public ShareTests(ServerFixture server)
        {
            this.server = server;
        }

        [Fact]
        public async Task AShareLinkDownloadsItsFileWithoutSignIn()
        {
            string token = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);
            int fileId = (await server.UploadAsync(token, 1, "share" + Guid.NewGuid().ToString("N") + ".txt", Encoding.UTF8.GetBytes("shared content"))).GetProperty("files")[0].GetProperty("fileId").GetInt32();
            long shareId = await ShareAsync(fileId, 3, "now() + interval 1 day");

            JsonElement check = await CheckAsync(shareId.ToString(), fileId);
            Assert.Equal(0, check.GetProperty("nResult").GetInt32());
            string hash = Uri.EscapeDataString(check.GetProperty("RegionHash").GetString());
            Assert.Equal("shared content", await server.Client.GetStringAsync($"/DownLoad?regionHash={hash}&shareCode={shareId}"));
        }

        [Fact]
        public async Task AnExpiredShareAShareWithoutDownloadAndABadCodeAreRefused()
        {
            string token = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);
            int fileId = (await server.UploadAsync(token, 1, "share" + Guid.NewGuid().ToString("N") + ".txt", Encoding.UTF8.GetBytes("x"))).GetProperty("files")[0].GetProperty("fileId").GetInt32();
            long expired = await ShareAsync(fileId, 3, "now() - interval 1 hour");
            long previewOnly = await ShareAsync(fileId, 1, "now() + interval 1 day");

            Assert.Equal(5, (await CheckAsync(expired.ToString(), fileId)).GetProperty("nResult").GetInt32());
            Assert.Equal(5, (await CheckAsync(previewOnly.ToString(), fileId)).GetProperty("nResult").GetInt32());
            Assert.Equal(5, (await CheckAsync("abc", fileId)).GetProperty("nResult").GetInt32());
        }

        [Fact]
        public async Task AFileSharedByLinkWithAPasswordOpensWithItsPasswordOnly()
        {
            string token = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);
            int fileId = (await server.UploadAsync(token, 1, "link" + Guid.NewGuid().ToString("N") + ".txt", Encoding.UTF8.GetBytes("by link"))).GetProperty("files")[0].GetProperty("fileId").GetInt32();
            string code = (await server.WebCoreAsync("PublishManager", "CreateFilePublish", token, ("fileIdList", fileId.ToString()), ("endTime", DateTime.Now.AddDays(1).ToString("yyyy-MM-dd")),
                ("outpublishName", "link"), ("outpublishPwd", "s3cret"), ("outpublishRemark", ""), ("outpublishAuthType", "2"), ("canDownload", "true"), ("canEdit", "false"),
                ("canpreviewTime", "false"), ("canSetDownloadTime", "false"))).GetProperty("code").GetString();

            Assert.Equal(5, (await server.WebCoreAsync("PublishManager", "GetFilePublish", "", ("code", code), ("pwd", "wrong"))).GetProperty("result").GetInt32());
            string verify = (await server.WebCoreAsync("PublishManager", "GetFilePublish", "", ("code", code), ("pwd", "s3cret"))).GetProperty("filePublish").GetProperty("verifyCode").GetString();
            HttpResponseMessage response = await server.Client.PostAsync("/DownLoad/DownLoadCheck?verify=" + verify, new FormUrlEncodedContent(new Dictionary<string, string> { { "code", code }, { "fileIds", fileId.ToString() } }));
            string hash = Uri.EscapeDataString(JsonDocument.Parse(await response.Content.ReadAsStringAsync()).RootElement.GetProperty("RegionHash").GetString());
            Assert.Equal("by link", await server.Client.GetStringAsync($"/DownLoad?regionHash={hash}&code={code}"));
        }

        /// <summary>
        /// A share of the file by the administrator with the permission bits, ending at the given SQL time; its id.
        /// </summary>
        private async Task<long> ShareAsync(int fileId, int permission, string end)
        {
            long shareId = Convert.ToInt64(await server.ExecuteScalarAsync("insert into DmsShare (UserId, UserName, ShareName, SharePermission, ShareBeginTime, ShareEndTime, ShareTime) " +
                $"values (2, 'admin', 'link', {permission}, now() - interval 1 day, {end}, now()); select last_insert_id();"));
            await server.ExecuteScalarAsync($"insert into DmsShareDoc (ShareId, EntryId, EntryName, EntryType) values ({shareId}, {fileId}, 'file', 2)");
            return shareId;
        }

        private async Task<JsonElement> CheckAsync(string shareCode, int fileId)
        {
            HttpResponseMessage response = await server.Client.PostAsync($"/DownLoad/DownLoadCheck?shareCode={shareCode}", new FormUrlEncodedContent(new Dictionary<string, string> { { "fileIds", fileId.ToString() } }));
            return JsonDocument.Parse(await response.Content.ReadAsStringAsync()).RootElement;
        }
    }
}
