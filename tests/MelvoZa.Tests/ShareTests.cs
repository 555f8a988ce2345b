using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using Xunit;

namespace MelvoZa.Tests
{
    /// <summary>
    /// A file or folder shared with a user is listed for it, and the share's link (its code) downloads the file
    /// without sign-in while the share runs and allows download; a link sent with a password opens with it only.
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
        public async Task AFileSharedWithAUserIsListedForItAndItsShareLinkDownloadsItWithoutSignIn()
        {
            string token = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);
            int fileId = await UploadAsync(token, 1, "shared content");
            (string user, int userId) = await UserAsync();

            JsonElement saved = await ShareAsync(token, fileId + ",2", userId, true, DateTime.Today.AddDays(1));
            Assert.True(saved.GetProperty("Success").GetBoolean());
            JsonElement share = (await server.WebCoreAsync("DocMobileManager", "GetShareRecordList", user)).GetProperty("shareManageModel").GetProperty("ShareInfoList").EnumerateArray().Single();
            Assert.Equal((3, 1), (share.GetProperty("SharePermission").GetInt32(), share.GetProperty("ShareCount").GetInt32()));

            JsonElement check = await CheckAsync(share.GetProperty("ShareId").GetInt32().ToString(), fileId);
            Assert.Equal(0, check.GetProperty("nResult").GetInt32());
            string hash = Uri.EscapeDataString(check.GetProperty("RegionHash").GetString());
            Assert.Equal("shared content", await server.Client.GetStringAsync($"/DownLoad?regionHash={hash}&shareCode={share.GetProperty("ShareId").GetInt32()}"));
        }

        [Fact]
        public async Task AnExpiredShareAShareWithoutDownloadAndABadCodeAreRefused()
        {
            string token = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);
            int fileId = await UploadAsync(token, 1, "x");
            (string user, int userId) = await UserAsync();
            await ShareAsync(token, fileId + ",2", userId, true, DateTime.Today.AddDays(-2));
            await ShareAsync(token, fileId + ",2", userId, false, DateTime.Today.AddDays(1));

            foreach (JsonElement share in (await server.WebCoreAsync("DocMobileManager", "GetShareRecordList", user)).GetProperty("shareManageModel").GetProperty("ShareInfoList").EnumerateArray())
            {
                Assert.Equal(5, (await CheckAsync(share.GetProperty("ShareId").GetInt32().ToString(), fileId)).GetProperty("nResult").GetInt32());
            }
            Assert.Equal(5, (await CheckAsync("abc", fileId)).GetProperty("nResult").GetInt32());
        }

        [Fact]
        public async Task AnEntryTheUserMayNotShareIsRefusedAndASharedFolderListsItsChildrenToItsMembersOnly()
        {
            string token = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);
            (string user, int userId) = await UserAsync();
            (string other, int otherId) = await UserAsync();
            JsonElement refused = await ShareAsync(token, "99999999,2", userId, true, DateTime.Today.AddDays(1));
            Assert.Equal((5, "{\"Key\":1,\"Value\":\"99999999\"}"), (refused.GetProperty("result").GetInt32(), refused.GetProperty("data").GetString()));

            int folderId = (await server.WebCoreAsync("WebClient", "CreateFolder", token, ("parentFolderId", "1"), ("name", "share " + Guid.NewGuid().ToString("N")))).GetProperty("folder").GetProperty("id").GetInt32();
            int fileId = await UploadAsync(token, folderId, "in folder");
            await ShareAsync(token, folderId + ",1", userId, false, DateTime.Today.AddDays(1));
            Assert.Equal(new[] { fileId }, await SharedChildrenAsync(user, folderId));
            Assert.Empty(await SharedChildrenAsync(other, folderId));
        }

        [Fact]
        public async Task AShareIdListsTheSharedFolderButNotAnotherFolderOfTheSharer()
        {
            string token = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);
            (string user, int userId) = await UserAsync();
            int shared = (await server.WebCoreAsync("WebClient", "CreateFolder", token, ("parentFolderId", "1"), ("name", "share " + Guid.NewGuid().ToString("N")))).GetProperty("folder").GetProperty("id").GetInt32();
            int other = (await server.WebCoreAsync("WebClient", "CreateFolder", token, ("parentFolderId", "1"), ("name", "own " + Guid.NewGuid().ToString("N")))).GetProperty("folder").GetProperty("id").GetInt32();
            await UploadAsync(token, shared, "in share");
            await UploadAsync(token, other, "not shared");
            await ShareAsync(token, shared + ",1", userId, false, DateTime.Today.AddDays(1));
            string shareId = (await server.ExecuteScalarAsync("select max(ShareId) from DmsShare")).ToString();

            Assert.Single(await VDriveDocumentsAsync(user, shareId, shared));
            Assert.Empty(await VDriveDocumentsAsync(user, shareId, other));
        }

        [Fact]
        public async Task AShareWithMailReachesTheAddressOfItsMember()
        {
            string token = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);
            await server.WebCoreAsync("SystemManager", "UpdateInstanceConfiger", token, ("sendMailServerType", "0"), ("smtpEmail", "melvoza@example.com"), ("smtpPassword", ""),
                ("smtpUserName", ""), ("smtpServer", "127.0.0.1"), ("smtpPort", "12525"), ("smtpUseSSL", "false"), ("smtpUseAuthentication", "false"), ("mailSendWay", "0"));
            int fileId = await UploadAsync(token, 1, "x");
            (string user, int userId) = await UserAsync();
            string address = "m" + userId + "@example.com";
            await server.ExecuteAsync($"update UserModel set Email = '{address}' where IdentityId = {userId}");
            string data = $"{{\"OpFile\":\"{fileId},2\",\"Recipient\":\"{userId},1\",\"EmailMsg\":true,\"Time\":\"{DateTime.Today.AddDays(1):yyyy-MM-dd}\",\"Message\":\"mailed share\"}}";

            Assert.True((await server.WebCoreAsync("DocMobileManager", "SaveShare", token, ("data", data))).GetProperty("Success").GetBoolean());
            Assert.Contains(Directory.GetFiles(server.MailFolder, "*.eml").Select(File.ReadAllText), m => m.Contains("To: " + address) && m.Contains("<p>mailed share</p>"));
        }

        [Fact]
        public async Task AFileAboveTheUsersSecurityLevelIsNotPreviewedThroughAShare()
        {
            string token = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);
            int plain = await UploadAsync(token, 1, "plain");
            int secret = await UploadAsync(token, 1, "secret");
            int levelId = (await server.WebCoreAsync("WebClient", "CreateSecLevel", token, ("secLevelName", "Secret " + Guid.NewGuid().ToString("N")), ("secLevelDegree", "5"))).GetProperty("secLevelId").GetInt32();
            await server.ExecuteAsync($"update DmsFile set SecurityLevelId = {levelId} where FileId = {secret}");
            int adminId = Convert.ToInt32(await server.ExecuteScalarAsync($"select UserIdentityId from SignedInUserModel where Token = '{token}'"));
            string data = $"{{\"OpFile\":\"{plain},2;{secret},2\",\"Recipient\":\"{adminId},1\",\"Time\":\"{DateTime.Today.AddDays(1):yyyy-MM-dd}\",\"Message\":\"levels\"}}";
            await server.WebCoreAsync("DocMobileManager", "SaveShare", token, ("data", data));
            int shareId = Convert.ToInt32(await server.ExecuteScalarAsync("select max(ShareId) from DmsShare"));

            Assert.True(await PreviewsAsync(token, plain, shareId));
            Assert.False(await PreviewsAsync(token, secret, shareId));
        }

        [Fact]
        public async Task AFileSentByLinkWithAPasswordOpensWithItsPasswordOnly()
        {
            string token = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);
            int fileId = await UploadAsync(token, 1, "by link");
            string data = $"{{\"opfile\":\"{fileId},2\",\"password\":\"s3cret\",\"permDownload\":true,\"time\":\"{DateTime.Today.AddDays(1):yyyy-MM-dd}\"}}";
            string link = (await server.WebCoreAsync("DocMobileManager", "SendOutGoing", token, ("data", data))).GetProperty("OtherData").GetString();
            string code = link.Substring(link.IndexOf("code=") + 5);

            Assert.Equal(5, (await server.WebCoreAsync("PublishManager", "GetFilePublish", "", ("code", code), ("pwd", "wrong"))).GetProperty("result").GetInt32());
            string verify = (await server.WebCoreAsync("PublishManager", "GetFilePublish", "", ("code", code), ("pwd", "s3cret"))).GetProperty("filePublish").GetProperty("verifyCode").GetString();
            HttpResponseMessage response = await server.Client.PostAsync("/DownLoad/DownLoadCheck?verify=" + verify, new FormUrlEncodedContent(new Dictionary<string, string> { { "code", code }, { "fileIds", fileId.ToString() } }));
            string hash = Uri.EscapeDataString(JsonDocument.Parse(await response.Content.ReadAsStringAsync()).RootElement.GetProperty("RegionHash").GetString());
            Assert.Equal("by link", await server.Client.GetStringAsync($"/DownLoad?regionHash={hash}&code={code}"));
        }

        /// <summary>
        /// Shares the entries ("id,type;...", type 1 a folder) with the user until the end of the day given, with or
        /// without download, through the mobile handler.
        /// </summary>
        private Task<JsonElement> ShareAsync(string token, string entries, int userId, bool download, DateTime until)
        {
            string data = $"{{\"OpFile\":\"{entries}\",\"Recipient\":\"{userId},1\",\"PermDownload\":{(download ? "true" : "false")},\"Time\":\"{until:yyyy-MM-dd}\",\"Message\":\"see\"}}";
            return server.WebCoreAsync("DocMobileManager", "SaveShare", token, ("data", data));
        }

        private async Task<bool> PreviewsAsync(string token, int fileId, int shareId)
        {
            string answer = await server.Client.GetStringAsync($"/Preview/GetPreviewPara?fileId={fileId}&token={token}&shareCode={shareId}");
            return JsonDocument.Parse(answer).RootElement.GetProperty("data").GetProperty("canPreview").GetBoolean();
        }

        private async Task<int> UploadAsync(string token, int folderId, string content)
        {
            return (await server.UploadAsync(token, folderId, "share" + Guid.NewGuid().ToString("N") + ".txt", Encoding.UTF8.GetBytes(content))).GetProperty("files")[0].GetProperty("fileId").GetInt32();
        }

        private async Task<(string, int)> UserAsync()
        {
            string token = await server.SignInNewUserAsync();
            return (token, Convert.ToInt32(await server.ExecuteScalarAsync($"select UserIdentityId from SignedInUserModel where Token = '{token}'")));
        }

        private async Task<int[]> SharedChildrenAsync(string token, int folderId)
        {
            JsonElement list = (await server.WebCoreAsync("DocMobileManager", "GetShareMeSubItems", token, ("folderId", folderId.ToString()))).GetProperty("list");
            return list.GetProperty("ItemsList").EnumerateArray().Select(i => i.GetProperty("Id").GetInt32()).ToArray();
        }

        private async Task<JsonElement[]> VDriveDocumentsAsync(string token, string shareId, int folderId)
        {
            JsonElement root = await server.VDriveAsync("DocumentManager", "GetDocumentListWithOutFormFolderPager", token, ("shareId", shareId), ("folderId", folderId.ToString()), ("pageIndex", "1"), ("pageSize", "30"), ("isDesc", "false"));
            JsonElement list = JsonDocument.Parse(root.GetProperty("Result").GetString()).RootElement;
            return list.TryGetProperty("DocumentList", out JsonElement documents) && documents.ValueKind == JsonValueKind.Array ? documents.EnumerateArray().ToArray() : new JsonElement[0];
        }

        private async Task<JsonElement> CheckAsync(string shareCode, int fileId)
        {
            HttpResponseMessage response = await server.Client.PostAsync($"/DownLoad/DownLoadCheck?shareCode={shareCode}", new FormUrlEncodedContent(new Dictionary<string, string> { { "fileIds", fileId.ToString() } }));
            return JsonDocument.Parse(await response.Content.ReadAsStringAsync()).RootElement;
        }
    }
}
