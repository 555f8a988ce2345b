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
    /// Publishing a folder or files (PublishManager); the publish code opens the content without sign-in; a file
    /// sent out encrypted (/Publish/Index) is packed by the DRM encryption engine, here its stand-in.
    /// </summary>
    [Collection("server")]
    public class PublishTests
    {
        private readonly ServerFixture server;

        public PublishTests(ServerFixture server)
        {
            this.server = server;
        }

        [Fact]
        public async Task APublishedFolderIsListedAndDownloadedByItsCodeUntilCancelled()
        {
            string token = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);
            int folderId = (await server.WebCoreAsync("WebClient", "CreateFolder", token, ("parentFolderId", "1"), ("name", "publish " + Guid.NewGuid().ToString("N")))).GetProperty("folder").GetProperty("id").GetInt32();
            int fileId = (await server.UploadAsync(token, folderId, "published.txt", Encoding.UTF8.GetBytes("published content"))).GetProperty("files")[0].GetProperty("fileId").GetInt32();
            JsonElement created = await server.WebCoreAsync("PublishManager", "CreateFolderPublish", token, ("folderIdList", folderId.ToString()), ("endTime", DateTime.Now.AddDays(1).ToString("yyyy-MM-dd")),
                ("outpublishPwd", ""), ("outpublishRemark", "r"), ("outpublishAuthType", "1"), ("canDownload", "true"), ("canEdit", "false"), ("canUpload", "false"), ("canSetDownloadTime", "false"));
            Assert.Equal(0, created.GetProperty("result").GetInt32());
            string code = created.GetProperty("code").GetString();

            JsonElement info = await server.WebCoreAsync("PublishManager", "GetPublishInfoByCode", "", ("code", code));
            Assert.Equal("folder", info.GetProperty("publishType").GetString());
            Assert.Equal(new[] { fileId }, info.GetProperty("fileIdList").EnumerateArray().Select(f => f.GetInt32()));
            string verify = (await server.WebCoreAsync("PublishManager", "GetFilePublish", "", ("code", code))).GetProperty("filePublish").GetProperty("verifyCode").GetString();
            JsonElement check = await CheckAsync(code, verify, fileId);
            Assert.Equal(0, check.GetProperty("nResult").GetInt32());
            Assert.Equal("published content", await server.Client.GetStringAsync($"/DownLoad?regionHash={Uri.EscapeDataString(check.GetProperty("RegionHash").GetString())}&code={code}"));

            Assert.Equal(0, (await server.WebCoreAsync("PublishManager", "CancelPublish", token, ("folderCodeList", code))).GetProperty("result").GetInt32());
            Assert.Equal(5, (await CheckAsync(code, verify, fileId)).GetProperty("nResult").GetInt32());
        }

        [Fact]
        public async Task FilesArePublishedChangedOnlyByThePublisherAndAMissingFileIsRefused()
        {
            string token = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);
            int first = (await server.UploadAsync(token, 1, "pub" + Guid.NewGuid().ToString("N") + ".txt", Encoding.UTF8.GetBytes("a"))).GetProperty("files")[0].GetProperty("fileId").GetInt32();
            int second = (await server.UploadAsync(token, 1, "pub" + Guid.NewGuid().ToString("N") + ".txt", Encoding.UTF8.GetBytes("b"))).GetProperty("files")[0].GetProperty("fileId").GetInt32();
            Assert.Equal(2, (await CreateFilePublishAsync(token, "99999999")).GetProperty("result").GetInt32());
            string code = (await CreateFilePublishAsync(token, first + "," + second)).GetProperty("code").GetString();
            Assert.StartsWith("A", code);
            Assert.Equal(new[] { first, second }, (await server.WebCoreAsync("PublishManager", "GetPublishInfoByCode", "", ("code", code))).GetProperty("fileIdList").EnumerateArray().Select(f => f.GetInt32()).OrderBy(i => i));

            string other = await server.SignInNewUserAsync();
            Assert.Equal(1, (await server.WebCoreAsync("PublishManager", "CancelPublish", other, ("fileCodeList", code))).GetProperty("result").GetInt32());
            Assert.Equal(0, (await ChangeAsync(token, code, "renamed")).GetProperty("result").GetInt32());
            JsonElement own = await server.WebCoreAsync("PublishManager", "GetFilePublish", token, ("fileId", second.ToString()));
            Assert.Equal("renamed", own.GetProperty("filePublish").GetProperty("publishName").GetString());
        }

        [Fact]
        public async Task AnUnknownOrCancelledCodeIsAnsweredUnsuccessful()
        {
            string token = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);
            int first = (await server.UploadAsync(token, 1, "pub" + Guid.NewGuid().ToString("N") + ".txt", Encoding.UTF8.GetBytes("a"))).GetProperty("files")[0].GetProperty("fileId").GetInt32();
            int second = (await server.UploadAsync(token, 1, "pub" + Guid.NewGuid().ToString("N") + ".txt", Encoding.UTF8.GetBytes("b"))).GetProperty("files")[0].GetProperty("fileId").GetInt32();
            string code = (await CreateFilePublishAsync(token, first + "," + second)).GetProperty("code").GetString();
            JsonElement published = await server.WebCoreAsync("PublishManager", "GetFilePublish", "", ("code", code));
            Assert.Equal(0, published.GetProperty("result").GetInt32());
            Assert.Equal("files", published.GetProperty("filePublish").GetProperty("publishName").GetString());

            Assert.Equal(0, (await server.WebCoreAsync("PublishManager", "CancelPublish", token, ("fileCodeList", code))).GetProperty("result").GetInt32());
            foreach (string gone in new[] { code, "A" + Guid.NewGuid().ToString("N") })
            {
                Assert.Equal("{\"result\":1}", (await server.WebCoreAsync("PublishManager", "GetFilePublish", "", ("code", gone))).GetRawText());
                Assert.Equal("{\"result\":1}", (await server.WebCoreAsync("PublishManager", "GetPublishInfoByCode", "", ("code", gone))).GetRawText());
            }
        }

        [Fact]
        public async Task FilesSentOutEncryptedArePackagedByTheDrmEngineAndAMissingFileAnswersNothing()
        {
            string token = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);
            foreach ((string limit, string control) in new[] { ("", "package.accessControl.permission=1"), ("&isOpenLimit=true&openLimit=3", "package.accessControl.openLimit=3"), ("&watermarkEnable=true&text=w1", "") })
            {
                string name = "drm" + Guid.NewGuid().ToString("N") + ".txt";
                byte[] content = Encoding.UTF8.GetBytes("secret " + name);
                int fileId = (await server.UploadAsync(token, 1, name, content)).GetProperty("files")[0].GetProperty("fileId").GetInt32();
                JsonElement sent = JsonDocument.Parse(await server.Client.GetStringAsync($"/Publish/Index?fileIdList={fileId}&password=p1{limit}&token={token}")).RootElement;
                Assert.Equal(0, sent.GetProperty("result").GetInt32());
                string[] data = sent.GetProperty("data").GetString().Split('^');
                Assert.Equal(name, data[1]);

                string package = System.IO.Path.Combine(server.DrmFolder, data[0].Split('/').Last());
                Assert.Equal(content, System.IO.File.ReadAllBytes(System.IO.Path.Combine(package, name)));
                JsonElement fields = JsonDocument.Parse(System.IO.File.ReadAllText(System.IO.Path.Combine(package, "package.json"))).RootElement.GetProperty("fields");
                Assert.Equal("p1", fields.GetProperty("package.credential.password")[0].GetString());
                Assert.Equal(control, string.Join(",", fields.EnumerateObject().Where(f => f.Name.StartsWith("package.accessControl")).Select(f => f.Name + "=" + f.Value[0].GetString())));
                Assert.Equal(limit.Contains("watermark") ? "True,w1" : "", string.Join(",", fields.EnumerateObject().Where(f => f.Name == "package.watermark.enable" || f.Name == "package.watermark.text").Select(f => f.Value[0].GetString())));
            }
            Assert.Equal("{}", await server.Client.GetStringAsync($"/Publish/Index?fileIdList=99999999&password=p1&token={token}"));
        }

        [Fact]
        public async Task APackageOfTheDrmEngineIsDownloadedByTheAddressItWasSentOutWith()
        {
            string token = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);
            string name = "drm" + Guid.NewGuid().ToString("N") + ".txt";
            byte[] content = Encoding.UTF8.GetBytes("secret " + name);
            int fileId = (await server.UploadAsync(token, 1, name, content)).GetProperty("files")[0].GetProperty("fileId").GetInt32();
            string data = JsonDocument.Parse(await server.Client.GetStringAsync($"/Publish/Index?fileIdList={fileId}&password=p1&token={token}")).RootElement.GetProperty("data").GetString();

            HttpResponseMessage package = await server.Client.GetAsync($"/DownLoad/DownLoadSecFile?uri={Uri.EscapeDataString(data)}&name={name}");
            Assert.Equal(content, await package.Content.ReadAsByteArrayAsync());
            Assert.Equal(System.IO.Path.GetFileNameWithoutExtension(name) + ".exe", package.Content.Headers.ContentDisposition.FileName);
        }

        private Task<JsonElement> CreateFilePublishAsync(string token, string fileIds)
        {
            return server.WebCoreAsync("PublishManager", "CreateFilePublish", token, ("fileIdList", fileIds), ("endTime", DateTime.Now.AddDays(1).ToString("yyyy-MM-dd")), ("outpublishName", "files"),
                ("outpublishPwd", ""), ("outpublishRemark", ""), ("outpublishAuthType", "1"), ("canDownload", "true"), ("canEdit", "false"), ("canpreviewTime", "false"), ("canSetDownloadTime", "false"));
        }

        private Task<JsonElement> ChangeAsync(string token, string code, string name)
        {
            return server.WebCoreAsync("PublishManager", "ChangeFilePublish", token, ("code", code), ("endTime", ""), ("name", name), ("password", ""), ("authType", "1"), ("remark", ""),
                ("canDownload", "true"), ("canEdit", "false"), ("canpreviewTime", "false"), ("canSetDownloadTime", "false"));
        }

        private async Task<JsonElement> CheckAsync(string code, string verify, int fileId)
        {
            HttpResponseMessage response = await server.Client.PostAsync("/DownLoad/DownLoadCheck?verify=" + verify, new FormUrlEncodedContent(new Dictionary<string, string> { { "code", code }, { "fileIds", fileId.ToString() } }));
            return JsonDocument.Parse(await response.Content.ReadAsStringAsync()).RootElement;
        }
    }
}
