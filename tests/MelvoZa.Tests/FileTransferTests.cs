using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using MySqlConnector;
using Xunit;

namespace MelvoZa.Tests
{
    /// <summary>
    /// A file uploaded through the temp-file upload becomes a file of its folder under the folder's rules;
    /// The download sends one file as it is stored, several as one zip, a mailed file to whoever has the mail's code.
    /// </summary>
    [Collection("server")]
    public class FileTransferTests
    {
        private readonly ServerFixture server;

        public FileTransferTests(ServerFixture server)
        {
            this.server = server;
        }

        [Fact]
        public async Task FileUploadedInTwoPartsIsReadBackByteForByte()
        {
            string token = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);
            byte[] first = Enumerable.Range(0, 70000).Select(i => (byte)(i * 7)).ToArray();
            byte[] second = Encoding.UTF8.GetBytes("and the end");

            JsonElement part = await PostPartAsync($"token={token}&fileName=parts.bin", first);
            string id = part.GetProperty("files")[0].GetProperty("id").GetString();
            JsonElement done = await PostPartAsync($"token={token}&id={id}&folderId=1", second);

            Assert.Equal(0, done.GetProperty("result").GetInt32());
            int fileId = done.GetProperty("files")[0].GetProperty("fileId").GetInt32();
            Assert.Equal(first.Concat(second).ToArray(), await server.DownloadAsync(token, fileId));
        }

        [Fact]
        public async Task FolderRulesRefuseAForbiddenExtensionAndATakenName()
        {
            string token = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);
            await ExecuteAsync("update DmsFolder set FolderForbiddenFileExtensions = 'exe;bat', FolderMaxFileSize = 100 where FolderId = 3");

            JsonElement forbidden = await server.UploadAsync(token, 3, "setup.EXE", new byte[] { 1 });
            JsonElement tooLarge = await server.UploadAsync(token, 3, "large.txt", new byte[101]);
            JsonElement allowed = await server.UploadAsync(token, 3, "notes.txt", new byte[] { 1 });
            JsonElement taken = await server.UploadAsync(token, 3, "notes.txt", new byte[] { 2 });
            JsonElement noFolder = await server.UploadAsync(token, 99999, "notes.txt", new byte[] { 2 });

            Assert.Equal(611, forbidden.GetProperty("result").GetInt32());
            Assert.False(File.Exists(Path.Combine(server.StorageFolder, "tempfiles", forbidden.GetProperty("files")[0].GetProperty("id").GetString())));
            Assert.Equal(619, tooLarge.GetProperty("result").GetInt32());
            Assert.Equal(0, allowed.GetProperty("result").GetInt32());
            Assert.Equal(610, taken.GetProperty("result").GetInt32());
            Assert.Equal(801, noFolder.GetProperty("result").GetInt32());
        }

        [Fact]
        public async Task UploadAndNewVersionNeedTheEditPermissionAndAVersionObeysTheFolderRules()
        {
            string admin = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);
            int folderId = (await server.WebCoreAsync("WebClient", "CreateFolder", admin, ("parentFolderId", "1"), ("name", "Upload " + Guid.NewGuid().ToString("N")))).GetProperty("folder").GetProperty("id").GetInt32();
            await ExecuteAsync($"update DmsFolder set FolderForbiddenFileExtensions = 'exe', FolderMaxFileSize = 20 where FolderId = {folderId}");
            int fileId = (await server.UploadAsync(admin, folderId, "admin.txt", new byte[5])).GetProperty("files")[0].GetProperty("fileId").GetInt32();
            string user = await server.SignInNewUserAsync();
            int userId = (await server.WebCoreAsync("WebClient", "GetUserByTokenInPreview", user)).GetProperty("userInfo").GetProperty("identityId").GetInt32();
            async Task<int> upload(string name) => (await server.UploadAsync(user, folderId, name, new byte[1])).GetProperty("result").GetInt32();
            async Task<int> version(string token, string name, int size) => (await PostPartAsync($"token={token}&fileId={fileId}&fileName={name}", new byte[size])).GetProperty("result").GetInt32();

            Assert.Equal(5, await upload("mine.txt"));
            Assert.Equal(5, await version(user, "admin.txt", 1));

            await server.WebCoreAsync("WebClient", "SetPermission", admin, ("folderId", folderId.ToString()), ("permTemplate", "0"), ("permission", $"1,{userId},1,{1 | 512},0,0,,,,0,0,0\n"));

            Assert.Equal(0, await upload("mine.txt"));
            Assert.Equal(0, await version(user, "admin.txt", 20));
            Assert.Equal(619, await version(user, "admin.txt", 35));
            Assert.Equal(611, await version(admin, "evil.exe", 1));
            Assert.Equal(0, await version(admin, "admin.txt", 2));
        }

        [Fact]
        public async Task TwoFilesDownloadAsOneZipWithBothEntries()
        {
            string token = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);
            string stamp = Guid.NewGuid().ToString("N");
            int first = (await server.UploadAsync(token, 1, $"a{stamp}.txt", Encoding.UTF8.GetBytes("first"))).GetProperty("files")[0].GetProperty("fileId").GetInt32();
            int second = (await server.UploadAsync(token, 1, $"b{stamp}.txt", Encoding.UTF8.GetBytes("second"))).GetProperty("files")[0].GetProperty("fileId").GetInt32();

            byte[] zip = await DownloadZipAsync(token, $"fileIds={first},{second}");

            using (var archive = new ZipArchive(new MemoryStream(zip)))
            {
                Assert.Equal("first", new StreamReader(archive.GetEntry($"a{stamp}.txt").Open()).ReadToEnd());
                Assert.Equal("second", new StreamReader(archive.GetEntry($"b{stamp}.txt").Open()).ReadToEnd());
            }
        }

        [Fact]
        public async Task FolderDownloadsAsZipOfItsFolderAndFiles()
        {
            string token = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);
            string name = "Zip " + Guid.NewGuid().ToString("N");
            HttpResponseMessage created = await server.Client.PostAsync("/WebCore", new FormUrlEncodedContent(new Dictionary<string, string> { { "module", "WebClient" }, { "fun", "CreateFolder" }, { "token", token }, { "parentFolderId", "1" }, { "name", name } }));
            int folderId = JsonDocument.Parse(await created.Content.ReadAsStringAsync()).RootElement.GetProperty("folder").GetProperty("id").GetInt32();
            await server.UploadAsync(token, folderId, "inside.txt", Encoding.UTF8.GetBytes("inside"));

            byte[] zip = await DownloadZipAsync(token, $"folderIds={folderId}");

            using (var archive = new ZipArchive(new MemoryStream(zip)))
            {
                Assert.NotNull(archive.GetEntry(name + "/"));
                Assert.Equal("inside", new StreamReader(archive.GetEntry(name + "/inside.txt").Open()).ReadToEnd());
            }
        }

        [Fact]
        public async Task FolderRulesAreInheritedAnAllowListAndTheFolderSpaceApply()
        {
            string token = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);
            int parent = (await server.WebCoreAsync("WebClient", "CreateFolder", token, ("parentFolderId", "1"), ("name", "Rules " + Guid.NewGuid().ToString("N")))).GetProperty("folder").GetProperty("id").GetInt32();
            int child = (await server.WebCoreAsync("WebClient", "CreateFolder", token, ("parentFolderId", parent.ToString()), ("name", "child"))).GetProperty("folder").GetProperty("id").GetInt32();
            await ExecuteAsync($"update DmsFolder set FolderForbiddenFileExtensions = 'txt;md', FolderExtensionVerifyType = 1 where FolderId = {parent}; update DmsFolder set FolderMaxFolderSize = 10 where FolderId = {child}");

            JsonElement notAllowed = await server.UploadAsync(token, child, "setup.exe", new byte[] { 1 });
            JsonElement allowed = await server.UploadAsync(token, child, "notes.md", new byte[6]);
            JsonElement noSpace = await server.UploadAsync(token, child, "more.txt", new byte[6]);
            JsonElement badName = await server.UploadAsync(token, child, "a*b.txt", new byte[1]);

            Assert.Equal(611, notAllowed.GetProperty("result").GetInt32());
            Assert.Equal(0, allowed.GetProperty("result").GetInt32());
            Assert.Equal(618, noSpace.GetProperty("result").GetInt32());
            Assert.Equal(7, badName.GetProperty("result").GetInt32());
        }

        [Fact]
        public async Task OldVersionDownloadsByItsIdAndTheDiffCheckNamesTheVersionItComparesWith()
        {
            string token = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);
            JsonElement file = (await server.UploadAsync(token, 1, Guid.NewGuid().ToString("N") + ".txt", Encoding.UTF8.GetBytes("version one"))).GetProperty("files")[0];
            int fileId = file.GetProperty("fileId").GetInt32();
            int first = file.GetProperty("fileVerId").GetInt32();
            int second = (await PostPartAsync($"token={token}&fileId={fileId}", Encoding.UTF8.GetBytes("version two"))).GetProperty("files")[0].GetProperty("fileVerId").GetInt32();

            JsonElement old = JsonDocument.Parse(await PostFormAsync($"/DownLoad/DownLoadCheck?token={token}&ver_id={first}", "fileIds", fileId.ToString())).RootElement;
            JsonElement diff = JsonDocument.Parse(await PostFormAsync($"/DownLoad/DownLoadCheck?token={token}&sourceFileVerId={first}&fileIds={fileId}", "x", "")).RootElement;
            JsonElement noSource = JsonDocument.Parse(await PostFormAsync($"/DownLoad/DownLoadCheck?token={token}&sourceFileVerId=99999&fileIds={fileId}", "x", "")).RootElement;

            Assert.Equal("version one", await server.Client.GetStringAsync($"/DownLoad?regionHash={Uri.EscapeDataString(old.GetProperty("RegionHash").GetString())}&token={token}&ver_id={first}"));
            Assert.Equal(second, diff.GetProperty("FileVerId").GetInt32());
            Assert.Equal("version two", await server.Client.GetStringAsync($"/DownLoad?regionHash={Uri.EscapeDataString(diff.GetProperty("RegionHash").GetString())}&token={token}"));
            Assert.Equal(701, noSource.GetProperty("nResult").GetInt32());
        }

        [Fact]
        public async Task MergeCheckGivesEachFileItsOwnDownload()
        {
            string token = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);
            int first = (await server.UploadAsync(token, 1, Guid.NewGuid().ToString("N") + ".txt", Encoding.UTF8.GetBytes("first"))).GetProperty("files")[0].GetProperty("fileId").GetInt32();
            int second = (await server.UploadAsync(token, 1, Guid.NewGuid().ToString("N") + ".txt", Encoding.UTF8.GetBytes("second"))).GetProperty("files")[0].GetProperty("fileId").GetInt32();

            HttpResponseMessage response = await server.Client.PostAsync($"/DownLoad/DownLoadCheck?token={token}", new FormUrlEncodedContent(new Dictionary<string, string> { { "merge", "true" }, { "fileIds", $"{first},{second}" } }));
            JsonElement[] files = JsonDocument.Parse(await response.Content.ReadAsStringAsync()).RootElement.GetProperty("Files").EnumerateArray().ToArray();
            HttpResponseMessage missing = await server.Client.PostAsync($"/DownLoad/DownLoadCheck?token={token}", new FormUrlEncodedContent(new Dictionary<string, string> { { "merge", "true" }, { "fileIds", "99999" } }));

            Assert.Equal(new[] { first, second }, files.Select(f => f.GetProperty("FileId").GetInt32()));
            Assert.Equal("second", await server.Client.GetStringAsync($"/DownLoad?regionHash={Uri.EscapeDataString(files[1].GetProperty("RegionHash").GetString())}&token={token}"));
            Assert.Equal(701, JsonDocument.Parse(await missing.Content.ReadAsStringAsync()).RootElement.GetProperty("nResult").GetInt32());
        }

        [Fact]
        public async Task DownloadWithoutACheckChecksAndSendsInOneRequest()
        {
            string token = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);
            int fileId = (await server.UploadAsync(token, 1, Guid.NewGuid().ToString("N") + ".txt", Encoding.UTF8.GetBytes("at once"))).GetProperty("files")[0].GetProperty("fileId").GetInt32();

            HttpResponseMessage missing = await server.Client.GetAsync($"/DownLoad?token={token}&fileIds=99999");

            Assert.Equal("at once", await server.Client.GetStringAsync($"/DownLoad?token={token}&fileIds={fileId}"));
            Assert.Equal(System.Net.HttpStatusCode.Created, missing.StatusCode);
            Assert.Equal(701, JsonDocument.Parse(await missing.Content.ReadAsStringAsync()).RootElement.GetProperty("nResult").GetInt32());
        }

        [Fact]
        public async Task FileOfTheSharedStorageDownloadsByItsKeyForASignedInUser()
        {
            string token = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);
            string key = "archive/" + Guid.NewGuid().ToString("N") + ".log";
            Directory.CreateDirectory(Path.Combine(server.StorageFolder, "shared", "archive"));
            await File.WriteAllTextAsync(Path.Combine(server.StorageFolder, "shared", key), "archived log");

            HttpResponseMessage response = await server.Client.GetAsync($"/DownLoad/DownLoadSharedStorage?regionId=1&key={key}&fileName=logs&token={token}");

            Assert.Equal("archived log", await response.Content.ReadAsStringAsync());
            Assert.Equal("logs.log", response.Content.Headers.ContentDisposition.FileName);
            Assert.Contains("2", await server.Client.GetStringAsync($"/DownLoad/DownLoadSharedStorage?regionId=1&key={key}&fileName=logs&token=notatoken"));
        }

        [Fact]
        public async Task DownloadCheckOfAMissingFileAnswers701()
        {
            string token = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);

            JsonElement check = JsonDocument.Parse(await PostFormAsync($"/DownLoad/DownLoadCheck?token={token}&file_id=99999", "x", "")).RootElement;

            Assert.Equal(701, check.GetProperty("nResult").GetInt32());
        }

        [Fact]
        public async Task AttachmentOfAMessageDownloadsForTheSignedInUserOnly()
        {
            string token = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);
            int fileId = (await server.UploadAsync(token, 1, Guid.NewGuid().ToString("N") + ".txt", Encoding.UTF8.GetBytes("attached"))).GetProperty("files")[0].GetProperty("fileId").GetInt32();

            JsonElement check = JsonDocument.Parse(await PostFormAsync($"/DownLoad/DownLoadCheck?token={token}&msgId=1&msgType=1", "fileIds", fileId.ToString())).RootElement;
            JsonElement anonymous = JsonDocument.Parse(await PostFormAsync("/DownLoad/DownLoadCheck?msgId=1&msgType=1", "fileIds", fileId.ToString())).RootElement;

            Assert.Equal(0, check.GetProperty("nResult").GetInt32());
            Assert.Equal("attached", Encoding.UTF8.GetString(await server.Client.GetByteArrayAsync($"/DownLoad?regionHash={Uri.EscapeDataString(check.GetProperty("RegionHash").GetString())}&token={token}")));
            Assert.Equal(5, anonymous.GetProperty("nResult").GetInt32());
        }

        [Fact]
        public async Task AFileSentByMailDownloadsWithTheMailCodeAloneAndNoOtherFile()
        {
            string token = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);
            int sent = (await server.UploadAsync(token, 1, Guid.NewGuid().ToString("N") + ".txt", Encoding.UTF8.GetBytes("mailed"))).GetProperty("files")[0].GetProperty("fileId").GetInt32();
            int other = (await server.UploadAsync(token, 1, Guid.NewGuid().ToString("N") + ".txt", Encoding.UTF8.GetBytes("kept"))).GetProperty("files")[0].GetProperty("fileId").GetInt32();
            string subject = Guid.NewGuid().ToString("N");
            await server.WebCoreAsync("FileEmailManager", "SendFileEmail", token, ("recipients", "reader@example.com"), ("attachments", $"a.txt,6,0,{sent}"), ("expiredTime", ""),
                ("securityLevel", "2"), ("subject", subject), ("content", ""), ("templateName", ""), ("mailSendWay", "2"), ("enabledPassword", "false"));
            string code = (string)await server.ExecuteScalarAsync($"SELECT EmailCode FROM DmsSendFileMail WHERE Subject = '{subject}'");

            JsonElement check = JsonDocument.Parse(await PostFormAsync($"/DownLoad/DownLoadCheck?mailCode={code}&file_id={sent}", "x", "")).RootElement;

            Assert.Equal(0, check.GetProperty("nResult").GetInt32());
            Assert.Equal("mailed", await server.Client.GetStringAsync($"/DownLoad?regionHash={Uri.EscapeDataString(check.GetProperty("RegionHash").GetString())}&mailCode={code}"));
            Assert.Equal(5, JsonDocument.Parse(await PostFormAsync($"/DownLoad/DownLoadCheck?mailCode={code}&file_id={other}", "x", "")).RootElement.GetProperty("nResult").GetInt32());
            Assert.Equal(2, JsonDocument.Parse(await PostFormAsync($"/DownLoad/DownLoadCheck?mailCode=nosuchcode&file_id={sent}", "x", "")).RootElement.GetProperty("nResult").GetInt32());
        }

        /// <summary>
        /// The check, the zip built in the background, then the zip once it is complete.
        /// </summary>
        private async Task<byte[]> DownloadZipAsync(string token, string query)
        {
            string hash = await CheckAsync(token, query);
            JsonElement task = JsonDocument.Parse(await PostFormAsync($"/DownLoad?regionHash={Uri.EscapeDataString(hash)}&token={token}", "async", "true")).RootElement;
            string taskId = task.GetProperty("pTaskId").GetString();
            JsonElement progress = default;
            for (int i = 0; i < 30; i++)
            {
                progress = JsonDocument.Parse(await PostFormAsync($"/DownLoad/GetZipProgress?token={token}", "pTaskId", taskId)).RootElement;
                // result -2: the zip's thread has not registered the task yet.
                if (progress.GetProperty("result").GetInt32() != -2 && progress.GetProperty("status").GetString() != "Begin" && progress.GetProperty("status").GetString() != "Ziping")
                {
                    break;
                }
                await Task.Delay(500);
            }
            Assert.Equal("Complete", progress.GetProperty("status").GetString());
            // The page asks the transport service, which hands on to the same progress.
            JsonElement asked = await server.WebCoreAsync("WebClient", "GetZipProgress", token, ("pTaskId", taskId));
            Assert.Equal(progress.GetProperty("zipName").GetString(), asked.GetProperty("zipName").GetString());
            return await server.Client.GetByteArrayAsync($"/DownLoad/GetFile?fileName={progress.GetProperty("zipName").GetString()}");
        }

        private async Task<string> CheckAsync(string token, string query)
        {
            string[] pair = query.Split('=');
            JsonElement check = JsonDocument.Parse(await PostFormAsync($"/DownLoad/DownLoadCheck?token={token}", pair[0], pair[1])).RootElement;
            Assert.Equal(0, check.GetProperty("nResult").GetInt32());
            return check.GetProperty("RegionHash").GetString();
        }

        private async Task<string> PostFormAsync(string path, string name, string value)
        {
            HttpResponseMessage response = await server.Client.PostAsync(path, new FormUrlEncodedContent(new Dictionary<string, string> { { name, value } }));
            return await response.Content.ReadAsStringAsync();
        }

        private async Task<JsonElement> PostPartAsync(string query, byte[] content)
        {
            var body = new ByteArrayContent(content);
            body.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue("application/octet-stream");
            HttpResponseMessage response = await server.Client.PostAsync("/upload/tempfile?" + query, body);
            return JsonDocument.Parse(await response.Content.ReadAsStringAsync()).RootElement;
        }

        private async Task ExecuteAsync(string sql)
        {
            using (var connection = new MySqlConnection(server.ConnectionString))
            {
                await connection.OpenAsync();
                var command = connection.CreateCommand();
                command.CommandText = sql;
                await command.ExecuteNonQueryAsync();
            }
        }
    }
}
