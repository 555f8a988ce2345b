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
    /// What is deleted goes into the recycle bin, where it is listed, restored to its place or purged with
    /// its content; the administrator's view of the bins lists and restores too.
    /// </summary>
    [Collection("server")]
    public class RecycleBinTests
    {
        private readonly ServerFixture server;

        public RecycleBinTests(ServerFixture server)
        {
            this.server = server;
        }

        [Fact]
        public async Task DeletedFileIsInTheBinIsRestoredThenPurged()
        {
            string token = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);
            string name = Guid.NewGuid().ToString("N") + ".txt";
            JsonElement uploaded = (await server.UploadAsync(token, 1, name, Encoding.UTF8.GetBytes("binned"))).GetProperty("files")[0];
            int fileId = uploaded.GetProperty("fileId").GetInt32();
            // The content is in whichever storage of the region the upload's rule chose.
            string storages = (string)await server.ExecuteScalarAsync("select group_concat(StoragePath separator '|') from RegionStorage");
            string[] content = storages.Split('|').Select(storage => Path.Combine(storage, "files", uploaded.GetProperty("fileVerId").GetInt32().ToString())).ToArray();

            await CallAsync(token, "WebClient", "DeleteFileById", ("fileid", fileId.ToString()), ("intorecycle", "1"));
            JsonElement bin = await CallAsync(token, "WebClient", "LoadPagedDocRecycle", ("pageNum", "1"), ("pageSize", "100"));
            Assert.Contains(bin.GetProperty("files").EnumerateArray(), f => f.GetProperty("id").GetInt32() == fileId && f.GetProperty("deletedBy").GetString() == "admin");

            JsonElement restored = await CallAsync(token, "WebClient", "RestoreFolderFiles", ("files", fileId.ToString()));
            Assert.Equal(0, restored.GetProperty("result").GetInt32());
            Assert.Equal("binned", Encoding.UTF8.GetString(await server.DownloadAsync(token, fileId)));

            await CallAsync(token, "WebClient", "DeleteFileById", ("fileid", fileId.ToString()), ("intorecycle", "1"));
            Assert.Contains(content, File.Exists);
            JsonElement purged = await CallAsync(token, "WebClient", "ClearRecycleBin1", ("files", fileId.ToString()));
            JsonElement again = await CallAsync(token, "WebClient", "RestoreFolderFiles", ("files", fileId.ToString()));

            Assert.Equal(0, purged.GetProperty("result").GetInt32());
            Assert.Equal(701, again.GetProperty("result").GetInt32());
            Assert.DoesNotContain(content, File.Exists);
            Assert.DoesNotContain((await CallAsync(token, "WebClient", "LoadPagedDocRecycle", ("pageNum", "1"), ("pageSize", "100"))).GetProperty("files").EnumerateArray(), f => f.GetProperty("id").GetInt32() == fileId);
        }

        [Fact]
        public async Task ShortcutsAreListedInTheBinWithTheirTargetsThere()
        {
            string token = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);
            int folderId = (await CallAsync(token, "WebClient", "CreateFolder", ("parentFolderId", "1"), ("name", "Shortcuts " + Guid.NewGuid().ToString("N")))).GetProperty("folder").GetProperty("id").GetInt32();
            int targetId = (await CallAsync(token, "WebClient", "CreateFolder", ("parentFolderId", folderId.ToString()), ("name", "target"))).GetProperty("folder").GetProperty("id").GetInt32();
            int fileId = (await server.UploadAsync(token, folderId, "target.txt", new byte[] { 9 })).GetProperty("files")[0].GetProperty("fileId").GetInt32();
            await CallAsync(token, "WebClient", "CreateShortcut", ("parentId", folderId.ToString()), ("name", "to folder"), ("entryId", targetId.ToString()), ("entryType", "1"));
            await CallAsync(token, "WebClient", "CreateShortcut", ("parentId", folderId.ToString()), ("name", "to file"), ("entryId", fileId.ToString()), ("entryType", "2"));
            int[] shortcutIds = ((string)await server.ExecuteScalarAsync($"select group_concat(FileId) from DmsFile where ParentFolderId = {folderId} and FileType = 32")).Split(',').Select(int.Parse).ToArray();

            await CallAsync(token, "WebClient", "DeleteFolderFiles", ("folders", targetId.ToString()), ("files", $"{fileId},{string.Join(",", shortcutIds)}"));
            JsonElement bin = await CallAsync(token, "WebClient", "LoadPagedDocRecycle", ("pageNum", "1"), ("pageSize", "100"));

            Assert.Equal(new[] { (1, targetId), (2, fileId) }, bin.GetProperty("files").EnumerateArray().Where(f => shortcutIds.Contains(f.GetProperty("id").GetInt32()))
                .Select(f => (f.GetProperty("shortcut").GetProperty("entryType").GetInt32(), f.GetProperty("shortcut").GetProperty("entryId").GetInt32())).OrderBy(entry => entry.Item1));
        }

        [Fact]
        public async Task RestoreIsRefusedWhereTheNameIsTakenAndPurgeOnlyTakesWhatIsInTheBin()
        {
            string token = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);
            string name = Guid.NewGuid().ToString("N") + ".txt";
            int first = (await server.UploadAsync(token, 1, name, new byte[] { 1 })).GetProperty("files")[0].GetProperty("fileId").GetInt32();
            await CallAsync(token, "WebClient", "DeleteFileById", ("fileid", first.ToString()), ("intorecycle", "1"));
            int second = (await server.UploadAsync(token, 1, name, new byte[] { 2 })).GetProperty("files")[0].GetProperty("fileId").GetInt32();

            JsonElement taken = await CallAsync(token, "WebClient", "RestoreFolderFiles", ("files", first.ToString()));
            JsonElement notInBin = await CallAsync(token, "WebClient", "ClearRecycleBin1", ("files", second.ToString()));

            Assert.Equal(610, taken.GetProperty("result").GetInt32());
            Assert.Equal(701, notInBin.GetProperty("result").GetInt32());
            Assert.Equal(new byte[] { 2 }, await server.DownloadAsync(token, second));
        }

        [Fact]
        public async Task AdministratorsBinViewFiltersByNameAndRestores()
        {
            string token = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);
            string stamp = Guid.NewGuid().ToString("N");
            int folderId = (await server.WebCoreAsync("WebClient", "CreateFolder", token, ("parentFolderId", "1"), ("name", "bin" + stamp))).GetProperty("folder").GetProperty("id").GetInt32();
            int fileId = (await server.UploadAsync(token, folderId, stamp + ".txt", new byte[] { 3 })).GetProperty("files")[0].GetProperty("fileId").GetInt32();
            await server.UploadAsync(token, folderId, "other" + stamp.Substring(1) + ".txt", new byte[] { 4 });
            await CallAsync(token, "WebClient", "DeleteFileById", ("fileid", fileId.ToString()), ("intorecycle", "1"));

            JsonElement purge = await CallAsync(token, "PurgeManager", "LoadPurgeByCondition", ("pageNum", "1"), ("pageSize", "10"), ("optObjectNames", stamp), ("orderDesc", "true"));
            JsonElement restored = await CallAsync(token, "PurgeManager", "PurgeToRecycle", ("files", fileId.ToString()));

            Assert.Equal(1, purge.GetProperty("totalCount").GetInt32());
            Assert.Equal(fileId, purge.GetProperty("purge")[0].GetProperty("ExtImg").GetInt32());
            Assert.EndsWith("\\bin" + stamp, purge.GetProperty("purge")[0].GetProperty("ObjPath").GetString());
            Assert.Equal(0, restored.GetProperty("result").GetInt32());
            Assert.Equal(new byte[] { 3 }, await server.DownloadAsync(token, fileId));
        }

        [Fact]
        public async Task DeletedFolderIsRestoredWithItsFileThenPurgedWithIt()
        {
            string token = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);
            JsonElement created = await CallAsync(token, "WebClient", "CreateFolder", ("parentFolderId", "1"), ("name", "Bin " + Guid.NewGuid().ToString("N")));
            int folderId = created.GetProperty("folder").GetProperty("id").GetInt32();
            int fileId = (await server.UploadAsync(token, folderId, "inside.txt", new byte[] { 5 })).GetProperty("files")[0].GetProperty("fileId").GetInt32();

            await CallAsync(token, "WebClient", "DeleteFolderFiles", ("folders", folderId.ToString()));
            JsonElement bin = await CallAsync(token, "WebClient", "LoadPagedDocRecycle", ("pageNum", "1"), ("pageSize", "100"));
            Assert.Contains(bin.GetProperty("folders").EnumerateArray(), f => f.GetProperty("id").GetInt32() == folderId);
            Assert.Equal(0, (await CallAsync(token, "WebClient", "RestoreFolderFiles", ("folders", folderId.ToString()))).GetProperty("result").GetInt32());
            Assert.Equal(new byte[] { 5 }, await server.DownloadAsync(token, fileId));

            await CallAsync(token, "WebClient", "DeleteFolderFiles", ("folders", folderId.ToString()));
            JsonElement purged = await CallAsync(token, "WebClient", "ClearRecycleBin1", ("folders", folderId.ToString()));
            HttpResponseMessage check = await server.Client.PostAsync($"/DownLoad/DownLoadCheck?token={token}", new FormUrlEncodedContent(new Dictionary<string, string> { { "fileIds", fileId.ToString() } }));

            Assert.Equal(0, purged.GetProperty("result").GetInt32());
            Assert.Equal(701, JsonDocument.Parse(await check.Content.ReadAsStringAsync()).RootElement.GetProperty("nResult").GetInt32());
        }

        [Fact]
        public async Task FolderRestoredIntoAnotherFolderTakesTheFilesOfItsSubfoldersAlong()
        {
            string token = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);
            int folderId = (await CallAsync(token, "WebClient", "CreateFolder", ("parentFolderId", "1"), ("name", "Moved " + Guid.NewGuid().ToString("N")))).GetProperty("folder").GetProperty("id").GetInt32();
            int subfolderId = (await CallAsync(token, "WebClient", "CreateFolder", ("parentFolderId", folderId.ToString()), ("name", "sub"))).GetProperty("folder").GetProperty("id").GetInt32();
            int targetId = (await CallAsync(token, "WebClient", "CreateFolder", ("parentFolderId", "1"), ("name", "Target " + Guid.NewGuid().ToString("N")))).GetProperty("folder").GetProperty("id").GetInt32();
            int fileId = (await server.UploadAsync(token, subfolderId, "deep.txt", new byte[] { 6 })).GetProperty("files")[0].GetProperty("fileId").GetInt32();
            await CallAsync(token, "WebClient", "DeleteFolderFiles", ("folders", folderId.ToString()));

            JsonElement restored = await CallAsync(token, "WebClient", "RestoreFolderFiles", ("folders", folderId.ToString()), ("destFolderId", targetId.ToString()));

            Assert.Equal(0, restored.GetProperty("result").GetInt32());
            Assert.Equal(await server.ExecuteScalarAsync($"select FolderPath from DmsFolder where FolderId = {subfolderId}"), await server.ExecuteScalarAsync($"select FilePath from DmsFile where FileId = {fileId}"));
            Assert.Contains($"\\{targetId}\\{folderId}\\", (string)await server.ExecuteScalarAsync($"select FolderPath from DmsFolder where FolderId = {subfolderId}"));
        }

        [Fact]
        public async Task UserListsRestoresAndPurgesOnlyWhatHeMayDelete()
        {
            string admin = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);
            string stamp = Guid.NewGuid().ToString("N");
            int folderId = (await CallAsync(admin, "WebClient", "CreateFolder", ("parentFolderId", "1"), ("name", "Bin " + stamp))).GetProperty("folder").GetProperty("id").GetInt32();
            int first = (await server.UploadAsync(admin, folderId, stamp + "a.txt", new byte[] { 7 })).GetProperty("files")[0].GetProperty("fileId").GetInt32();
            int second = (await server.UploadAsync(admin, folderId, stamp + "b.txt", new byte[] { 8 })).GetProperty("files")[0].GetProperty("fileId").GetInt32();
            await CallAsync(admin, "WebClient", "DeleteFolderFiles", ("files", $"{first},{second}"));
            string user = await server.SignInNewUserAsync();
            int userId = (await server.WebCoreAsync("WebClient", "GetUserByTokenInPreview", user)).GetProperty("userInfo").GetProperty("identityId").GetInt32();
            async Task<int> listed(string token) => (await CallAsync(token, "PurgeManager", "LoadPurgeByCondition", ("pageNum", "1"), ("pageSize", "10"), ("optObjectNames", stamp), ("orderDesc", "true"))).GetProperty("totalCount").GetInt32();

            Assert.Equal(0, await listed(user));
            Assert.Equal(5, (await CallAsync(user, "WebClient", "RestoreFolderFiles", ("files", first.ToString()))).GetProperty("result").GetInt32());
            Assert.Equal(5, (await CallAsync(user, "WebClient", "ClearRecycleBin1", ("files", first.ToString()))).GetProperty("result").GetInt32());
            Assert.Equal(0, (await CallAsync(user, "WebClient", "ClearRecycleBinAll", ("path", "1"))).GetProperty("result").GetInt32());
            Assert.Equal(2, await listed(admin));

            await CallAsync(admin, "WebClient", "SetPermission", ("folderId", folderId.ToString()), ("permTemplate", "0"), ("permission", $"1,{userId},1,{1 | 2048},0,0,,,,0,0,0\n"));

            Assert.Equal(2, await listed(user));
            Assert.Equal(0, (await CallAsync(user, "WebClient", "RestoreFolderFiles", ("files", first.ToString()))).GetProperty("result").GetInt32());
            Assert.Equal(0, (await CallAsync(user, "WebClient", "ClearRecycleBin1", ("files", second.ToString()))).GetProperty("result").GetInt32());
            await CallAsync(user, "WebClient", "DeleteFolderFiles", ("files", first.ToString()));
            Assert.Equal(0, (await CallAsync(admin, "WebClient", "ClearRecycleBinAll", ("path", $"1\\{folderId}"))).GetProperty("result").GetInt32());
            Assert.Equal(0, await listed(admin));
        }

        private async Task<JsonElement> CallAsync(string token, string module, string fun, params (string, string)[] values)
        {
            var form = new Dictionary<string, string> { { "module", module }, { "fun", fun }, { "token", token } };
            foreach (var (key, value) in values)
            {
                form[key] = value;
            }
            HttpResponseMessage response = await server.Client.PostAsync("/WebCore", new FormUrlEncodedContent(form));
            return JsonDocument.Parse(await response.Content.ReadAsStringAsync()).RootElement;
        }
    }
}
