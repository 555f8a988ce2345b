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
    /// A file's versions: a new one uploaded, the list, restoring an older one, deleting, and the folder's
    /// strategy of how many to keep.
    /// </summary>
    [Collection("server")]
    public class VersionTests
    {
        private readonly ServerFixture server;

        public VersionTests(ServerFixture server)
        {
            this.server = server;
        }

        [Fact]
        public async Task RestoredFirstVersionIsTheContentAgain()
        {
            string token = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);
            int fileId = await UploadAsync(token, "one");
            await NewVersionAsync(token, fileId, "two");

            JsonElement[] versions = await VersionsAsync(token, fileId);
            Assert.Equal(new[] { "2.0", "1.0" }, versions.Select(v => v.GetProperty("verCode").GetString()));
            Assert.Equal("two", await DownloadAsync(token, fileId));

            JsonElement restored = await WebCoreAsync(token, "SetCurrentFileVersion", $"fileId={fileId}&fileVerId={versions[1].GetProperty("fileVerId").GetInt32()}");

            Assert.Equal(0, restored.GetProperty("result").GetInt32());
            Assert.Equal("one", await DownloadAsync(token, fileId));
        }

        [Fact]
        public async Task VersionAskedForByItsIdAloneIsDescribedWithItsFile()
        {
            string token = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);
            int verId = Assert.Single(await VersionsAsync(token, await UploadAsync(token, "one"))).GetProperty("fileVerId").GetInt32();

            JsonElement described = await server.WebCoreAsync("WebClient", "GetFileOrFileVerById", token, ("fileVerId", verId.ToString()));

            JsonElement docInfo = described.GetProperty("docInfo");
            Assert.Equal((0, verId, 7), (described.GetProperty("result").GetInt32(), docInfo.GetProperty("id").GetInt32(), docInfo.GetProperty("parentFolderId").GetInt32()));
        }

        [Fact]
        public async Task VersionIsDeletedButNotTheLastOneNorAnotherFilesVersion()
        {
            string token = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);
            int fileId = await UploadAsync(token, "one");
            await NewVersionAsync(token, fileId, "two");
            int other = await UploadAsync(token, "other");
            JsonElement[] versions = await VersionsAsync(token, fileId);

            JsonElement foreign = await WebCoreAsync(token, "DeleteFileVersion", $"fileId={other}&fileVerId={versions[0].GetProperty("fileVerId").GetInt32()}");
            JsonElement deleted = await WebCoreAsync(token, "DeleteFileVersion", $"fileId={fileId}&fileVerId={versions[0].GetProperty("fileVerId").GetInt32()}");
            JsonElement last = await WebCoreAsync(token, "DeleteFileVersion", $"fileId={fileId}&fileVerId={versions[1].GetProperty("fileVerId").GetInt32()}");

            Assert.Equal(701, foreign.GetProperty("result").GetInt32());
            Assert.Equal(0, deleted.GetProperty("result").GetInt32());
            Assert.NotEqual(0, last.GetProperty("result").GetInt32());
            Assert.Equal("one", await DownloadAsync(token, fileId));
        }

        [Fact]
        public async Task StrategySetOnTheFolderKeepsTheNewestVersionsAndOverlayReplacesTheLatest()
        {
            string token = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);
            int folderId = (await server.WebCoreAsync("WebClient", "CreateFolder", token, ("parentFolderId", "1"), ("name", "Kept " + Guid.NewGuid().ToString("N")))).GetProperty("folder").GetProperty("id").GetInt32();
            int fileId = await UploadAsync(token, folderId, "1");
            await NewVersionAsync(token, fileId, "2");
            await NewVersionAsync(token, fileId, "3");
            await NewVersionAsync(token, fileId, "3 again", "overlayLatestVersion");
            await NewVersionAsync(token, fileId, "3.1", "minorUpgrade");
            await NewVersionAsync(token, fileId, "3.2", "minorUpgrade");
            JsonElement set = await server.WebCoreAsync("WebClient", "SetFolderPropertyVerStrategy", token, ("folderId", folderId.ToString()), ("folderProperty_VerStrategyIsAuditing", "0"),
                ("folderProperty_StrategyEnableMetaVer", "0"), ("folderProperty_VerStrategyType", "1"), ("folderProperty_PrimaryVerNum", "2"), ("folderProperty_SecondaryVerNum", "1"),
                ("folderProperty_VerStrategyIsCheckOut", "0"), ("folderProperty_AutoDelVer", "true"), ("folderProperty_StrategyAutoDelOldVers", "false"), ("planId", "0"));
            Assert.Equal(0, set.GetProperty("result").GetInt32());

            JsonElement strategy = (await WebCoreAsync(token, "GetVersionStrategy", $"fileId={fileId}")).GetProperty("verStrategy");
            JsonElement major = await WebCoreAsync(token, "DeleteFileLongTimeVersion", $"fileId={fileId}");
            JsonElement minor = await WebCoreAsync(token, "DeleteFileLongTimeSubVersion", $"fileId={fileId}");

            Assert.Equal((2, 1), (strategy.GetProperty("mainVersionCount").GetInt32(), strategy.GetProperty("subVersionCount").GetInt32()));
            Assert.Equal((0, 0), (major.GetProperty("result").GetInt32(), minor.GetProperty("result").GetInt32()));
            Assert.Equal(new[] { "3.2", "3.0", "2.0" }, (await VersionsAsync(token, fileId)).Select(v => v.GetProperty("verCode").GetString()));
            Assert.Equal("3.2", await DownloadAsync(token, fileId));
        }

        [Fact]
        public async Task CheckedOutFileIsHeldUntilCheckedInWithItsRemark()
        {
            string token = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);
            int fileId = await UploadAsync(token, "one");
            await NewVersionAsync(token, fileId, "two");
            int first = (await VersionsAsync(token, fileId))[1].GetProperty("fileVerId").GetInt32();

            JsonElement checkedOut = await WebCoreAsync(token, "CheckOutFile", $"fileId={fileId}");
            JsonElement held = await WebCoreAsync(token, "SetCurrentFileVersion", $"fileId={fileId}&fileVerId={first}");
            JsonElement checkedIn = await WebCoreAsync(token, "CheckInFile", $"fileId={fileId}&remark=reviewed");

            Assert.Equal(16, checkedOut.GetProperty("file").GetProperty("state").GetInt32());
            Assert.Equal(708, held.GetProperty("result").GetInt32());
            Assert.Equal(0, checkedIn.GetProperty("file").GetProperty("state").GetInt32());
            Assert.Equal("reviewed", (await VersionsAsync(token, fileId))[0].GetProperty("remark").GetString());
            Assert.Equal(0, (await WebCoreAsync(token, "SetCurrentFileVersion", $"fileId={fileId}&fileVerId={first}")).GetProperty("result").GetInt32());
        }

        [Fact]
        public async Task CheckOutIsUndoneByItsUserOrThroughTheAdministratorsList()
        {
            string token = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);
            string other = await server.SignInNewUserAsync();
            int fileId = await UploadAsync(token, "held");
            await WebCoreAsync(token, "CheckOutFile", $"fileId={fileId}");

            JsonElement notTheirs = await WebCoreAsync(other, "UserUndoCheckedOut", $"strFileIds={fileId}");
            JsonElement notAdministrator = await WebCoreAsync(other, "AdminUndoCheckedOut", $"strFileIds={fileId}");
            JsonElement undone = await WebCoreAsync(token, "AdminUndoCheckedOut", $"strFileIds={fileId}");

            Assert.Equal(708, notTheirs.GetProperty("result").GetInt32());
            Assert.Equal(5, notAdministrator.GetProperty("result").GetInt32());
            Assert.Equal(0, undone.GetProperty("result").GetInt32());
            Assert.Equal(0L, Convert.ToInt64(await server.ExecuteScalarAsync($"select FileState from DmsFile where FileId = {fileId}")));
        }

        [Fact]
        public async Task FilesReleasedFromTheirAuditAreNoLongerCheckedOut()
        {
            string token = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);
            string owner = await server.SignInNewUserAsync();
            int first = await UploadAsync(token, "first"), second = await UploadAsync(token, "second");
            foreach (int fileId in new[] { first, second })
            {
                await WebCoreAsync(owner, "CheckOutFile", $"fileId={fileId}");
            }

            await server.WebCoreAsync("AdminAllAuditFilesManager", "ChangeAuditFile", token, ("fileIds", $"{first},{second}"));
            JsonElement undone = await WebCoreAsync(owner, "UndoCheckedOut", $"fileId={first}");
            JsonElement takenByAnother = await WebCoreAsync(token, "CheckOutFile", $"fileId={second}");
            JsonElement notHis = await WebCoreAsync(owner, "UndoCheckedOut", $"fileId={second}");

            Assert.Equal(0, undone.GetProperty("result").GetInt32());
            Assert.Equal(0L, Convert.ToInt64(await server.ExecuteScalarAsync($"select FileState from DmsFile where FileId = {first}")));
            Assert.Equal("admin", takenByAnother.GetProperty("file").GetProperty("currentOperator").GetString());
            Assert.Equal(708, notHis.GetProperty("result").GetInt32());
        }

        [Fact]
        public async Task FileCheckedOutByAnotherUserIsNotMovedUntilCheckedIn()
        {
            string token = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);
            string other = await server.SignInNewUserAsync();
            int locked = await UploadAsync(token, "locked");
            (string, string)[] move = { ("files", locked + "," + await UploadAsync(token, "free")), ("destFolderId", "1") };
            await WebCoreAsync(other, "CheckOutFile", $"fileId={locked}");

            JsonElement refused = await server.WebCoreAsync("WebClient", "MoveFolderFiles", token, move);
            await WebCoreAsync(other, "CheckInFile", $"fileId={locked}&remark=done");
            JsonElement moved = await server.WebCoreAsync("WebClient", "MoveFolderFiles", token, move);

            Assert.Equal(4, refused.GetProperty("result").GetInt32());
            Assert.Equal(16, refused.GetProperty("FileState").GetInt32());
            Assert.Equal(0, moved.GetProperty("result").GetInt32());
            Assert.Equal(1L, Convert.ToInt64(await server.ExecuteScalarAsync($"select ParentFolderId from DmsFile where FileId = {locked}")));
        }

        [Fact]
        public async Task VersionMadeForTheClientIsCompletedByItsCheckIn()
        {
            string token = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);
            int fileId = await UploadAsync(token, "one");

            JsonElement badRegion = await WebCoreAsync(token, "CreateFileVersion", $"fileId={fileId}&regionId=-1");
            JsonElement created = await WebCoreAsync(token, "CreateFileVersion", $"fileId={fileId}&regionId=1");
            int submitted = Convert.ToInt32(await server.ExecuteScalarAsync($"select max(FileVerId) from DmsFileVer where FileId = {fileId} and FileVerState = 1"));
            JsonElement noVersion = await WebCoreAsync(token, "ChekInFileByDlog", $"fileId={fileId}&fileVerId=0");
            JsonElement checkedIn = await WebCoreAsync(token, "ChekInFileByDlog", $"fileId={fileId}&fileVerId={submitted}&fileStrategy=0&remark=client");

            Assert.Equal((3001, 0, 601), (badRegion.GetProperty("result").GetInt32(), created.GetProperty("result").GetInt32(), noVersion.GetProperty("result").GetInt32()));
            Assert.Equal(0, checkedIn.GetProperty("result").GetInt32());
            Assert.Equal(submitted, checkedIn.GetProperty("lastVer").GetProperty("fileVerId").GetInt32());
            Assert.Equal(new[] { "2.0", "1.0" }, (await VersionsAsync(token, fileId)).Select(v => v.GetProperty("verCode").GetString()));
        }

        [Fact]
        public async Task CurrentVersionIsRenumberedButNotOntoAnotherVersionsNumber()
        {
            string token = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);
            int fileId = await UploadAsync(token, "one");
            await NewVersionAsync(token, fileId, "two");

            JsonElement taken = await WebCoreAsync(token, "CustomVersionNumber", $"fileId={fileId}&verNum=1&subVerNum=0");
            JsonElement invalid = await WebCoreAsync(token, "CustomVersionNumber", $"fileId={fileId}&verNum=0&subVerNum=0");
            JsonElement renumbered = await WebCoreAsync(token, "CustomVersionNumber", $"fileId={fileId}&verNum=5&subVerNum=1");

            Assert.Equal((1, 7, 0), (taken.GetProperty("result").GetInt32(), invalid.GetProperty("result").GetInt32(), renumbered.GetProperty("result").GetInt32()));
            Assert.Equal(new[] { "5.1", "1.0" }, (await VersionsAsync(token, fileId)).Select(v => v.GetProperty("verCode").GetString()));
        }

        [Fact]
        public async Task PublishedMinorVersionIsTheNextMajorOne()
        {
            string token = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);
            int fileId = await UploadAsync(token, "draft");
            await NewVersionAsync(token, fileId, "draft 1.1", "minorUpgrade");

            JsonElement published = await WebCoreAsync(token, "PublishFileVersion", $"fileId={fileId}");

            Assert.Equal("2.0", published.GetProperty("file").GetProperty("curVerNumStr").GetString());
            Assert.Equal(new[] { "2.0", "1.1", "1.0" }, (await VersionsAsync(token, fileId)).Select(v => v.GetProperty("verCode").GetString()));
            Assert.Equal("draft 1.1", await DownloadAsync(token, fileId));
        }

        [Fact]
        public async Task FolderMetadataIsAppliedAnewToItsFilesAndTakenOffThemAgain()
        {
            string token = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);
            int folderId = (await server.WebCoreAsync("WebClient", "CreateFolder", token, ("parentFolderId", "1"), ("name", "Meta " + Guid.NewGuid().ToString("N")))).GetProperty("folder").GetProperty("id").GetInt32();
            int[] files = { await UploadAsync(token, folderId, "a"), await UploadAsync(token, folderId, "b") };
            string typeId = (await server.WebCoreAsync("MetaDataManager", "CreateMetaType", token, ("typeBaseId", "0"), ("typeName", "Applied " + Guid.NewGuid().ToString("N")), ("typeRemark", ""), ("metaRange", "128"), ("typeCode", ""))).GetProperty("typeId").GetString();

            JsonElement applied = await WebCoreAsync(token, "AnewApplyFolderMetaData", $"fldId={folderId}&strMeta={typeId}\u0004\u0004\u00040&docType=4&blReplace=1&blUpdateStrategy=0");
            JsonElement unknown = await WebCoreAsync(token, "AnewApplyFolderMetaData", $"fldId={folderId}&strMeta=no-such-type\u0004\u0004\u00040&docType=4&blReplace=1&blUpdateStrategy=0");

            Assert.Equal(0, applied.GetProperty("result").GetInt32());
            Assert.NotEqual(0, unknown.GetProperty("result").GetInt32());
            foreach (int fileId in files)
            {
                Assert.Equal(new[] { typeId }, await FileMetaTypesAsync(token, fileId));
            }
            Assert.Equal(0, (await WebCoreAsync(token, "DeleteApplyFileMetaData", $"folderId={folderId}&typeIds={typeId};")).GetProperty("result").GetInt32());
            Assert.Empty(await FileMetaTypesAsync(token, files[0]));
        }

        private async Task<string[]> FileMetaTypesAsync(string token, int fileId)
        {
            JsonElement types = await WebCoreAsync(token, "GetMetaTypesAndValues", $"fileId={fileId}");
            return types.GetProperty("metaObjTypes").EnumerateArray().Select(t => t.GetProperty("typeId").GetString()).ToArray();
        }

        private async Task<int> UploadAsync(string token, int folderId, string content)
        {
            JsonElement upload = await server.UploadAsync(token, folderId, Guid.NewGuid().ToString("N") + ".txt", Encoding.UTF8.GetBytes(content));
            return upload.GetProperty("files")[0].GetProperty("fileId").GetInt32();
        }

        private Task<int> UploadAsync(string token, string content)
        {
            return UploadAsync(token, 7, content);
        }

        private async Task NewVersionAsync(string token, int fileId, string content, string strategy = "")
        {
            var body = new ByteArrayContent(Encoding.UTF8.GetBytes(content));
            body.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue("application/octet-stream");
            HttpResponseMessage response = await server.Client.PostAsync($"/upload/tempfile?token={token}&fileId={fileId}&strategy={strategy}", body);
            Assert.Equal(0, JsonDocument.Parse(await response.Content.ReadAsStringAsync()).RootElement.GetProperty("result").GetInt32());
        }

        private async Task<JsonElement[]> VersionsAsync(string token, int fileId)
        {
            JsonElement list = await WebCoreAsync(token, "GetAllFileVersion", $"fileId={fileId}");
            return list.GetProperty("fileVersion").EnumerateArray().ToArray();
        }

        private async Task<JsonElement> WebCoreAsync(string token, string fun, string values)
        {
            var form = new Dictionary<string, string> { { "module", "VersionManager" }, { "fun", fun }, { "token", token } };
            foreach (string pair in values.Split('&'))
            {
                form[pair.Split('=')[0]] = pair.Split('=')[1];
            }
            HttpResponseMessage response = await server.Client.PostAsync("/WebCore", new FormUrlEncodedContent(form));
            return JsonDocument.Parse(await response.Content.ReadAsStringAsync()).RootElement;
        }

        private async Task<string> DownloadAsync(string token, int fileId)
        {
            return Encoding.UTF8.GetString(await server.DownloadAsync(token, fileId));
        }
    }
}
