using System;
using System.Linq;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using Xunit;

namespace MelvoZa.Tests
{
    /// <summary>
    /// The file handlers of module FileManager: check-out (lock) and its undoing, the file and version
    /// lookups, file conflicts, file templates and content extraction tasks.
    /// </summary>
    [Collection("server")]
    public class FileManagerTests
    {
        private const string Password = "Pass@1234";
        private readonly ServerFixture server;

        public FileManagerTests(ServerFixture server)
        {
            this.server = server;
        }

        [Fact]
        public async Task FileCheckedOutByOneUserRefusesAnothersChangesUntilUndone()
        {
            string admin = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);
            string locker = await CreateUserAsync("d4locker");
            int fileId = await UploadAsync(admin, "locked");

            JsonElement locked = await FileManagerAsync(locker, "CheckOutFileVersion", ("fileId", fileId.ToString()));
            JsonElement renamed = await server.WebCoreAsync("WebClient", "RenameFile", admin, ("fileId", fileId.ToString()), ("newName", "other.txt"));
            await server.WebCoreAsync("WebClient", "DeleteFileById", admin, ("fileid", fileId.ToString()), ("intorecycle", "1"));
            JsonElement undoneByOther = await FileManagerAsync(admin, "UndoLockFile", ("fileId", fileId.ToString()));
            JsonElement file = await FileManagerAsync(admin, "GetFileById", ("fileId", fileId.ToString()));

            Assert.Equal(0, locked.GetProperty("result").GetInt32());
            Assert.Equal(708, renamed.GetProperty("result").GetInt32());
            Assert.Equal(708, undoneByOther.GetProperty("result").GetInt32());
            Assert.Equal(0, file.GetProperty("result").GetInt32());
            Assert.Equal(16, file.GetProperty("file").GetProperty("FileState").GetInt32());

            Assert.Equal(0, (await FileManagerAsync(locker, "UndoLockFile", ("fileId", fileId.ToString()))).GetProperty("result").GetInt32());
            Assert.Equal(0, (await server.WebCoreAsync("WebClient", "RenameFile", admin, ("fileId", fileId.ToString()), ("newName", "unlocked.txt"))).GetProperty("result").GetInt32());
        }

        [Fact]
        public async Task EditingTakesTheLockAndTheStateIsSetByVersionOrFile()
        {
            string admin = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);
            string editor = await CreateUserAsync("d4editor");
            int fileId = await UploadAsync(admin, "edited");
            int fileVerId = (await FileManagerAsync(admin, "GetFileById", ("fileId", fileId.ToString()))).GetProperty("file").GetProperty("FileLastVerId").GetInt32();

            JsonElement editing = await FileManagerAsync(editor, "SetFileStateEdit", ("fileVerId", fileVerId.ToString()));
            JsonElement secondEditor = await FileManagerAsync(admin, "SetFileStateEdit", ("fileVerId", fileVerId.ToString()));
            JsonElement byVersion = await FileManagerAsync(admin, "SetFileState", ("fileVerId", fileVerId.ToString()), ("fileState", "4"));
            JsonElement noVersion = await FileManagerAsync(admin, "SetFileState", ("fileVerId", "0"), ("fileState", "4"));

            Assert.Equal(0, editing.GetProperty("result").GetInt32());
            Assert.Equal(708, secondEditor.GetProperty("result").GetInt32());
            Assert.Equal(0, byVersion.GetProperty("result").GetInt32());
            Assert.Equal(701, noVersion.GetProperty("result").GetInt32());
            Assert.Equal(4, (await FileManagerAsync(admin, "GetFileByFileId", ("fileId", fileId.ToString()))).GetProperty("file").GetProperty("FileState").GetInt32());
            Assert.Equal(0, (await FileManagerAsync(admin, "SetFileStateByFileId", ("fileId", fileId.ToString()), ("fileState", "0"))).GetProperty("result").GetInt32());
        }

        [Fact]
        public async Task LookupsAnswerTheFileAndRefuseAMissingOrMalformedId()
        {
            string admin = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);
            string name = Guid.NewGuid().ToString("N") + ".txt";
            JsonElement upload = await server.UploadAsync(admin, 7, name, Encoding.UTF8.GetBytes("looked up"));
            int fileId = upload.GetProperty("files")[0].GetProperty("fileId").GetInt32();

            JsonElement exists = await FileManagerAsync(admin, "ExistsFile", ("folder_id", "7"), ("file_name", name));
            JsonElement missing = await FileManagerAsync(admin, "ExistsFile", ("folder_id", "7"), ("file_name", "no-" + name));
            JsonElement file = await FileManagerAsync(admin, "GetFileById", ("fileId", fileId.ToString()));
            int fileVerId = file.GetProperty("file").GetProperty("FileLastVerId").GetInt32();
            JsonElement version = await FileManagerAsync(admin, "GetFileVerById", ("fileVerId", fileVerId.ToString()));

            Assert.Equal(fileId, exists.GetProperty("fileId").GetInt32());
            Assert.True(exists.GetProperty("isExist").GetBoolean());
            Assert.False(missing.GetProperty("isExist").GetBoolean());
            Assert.Equal(name, file.GetProperty("file").GetProperty("FileName").GetString());
            Assert.Equal(9, version.GetProperty("fileVer").GetProperty("File_Size").GetInt64());
            Assert.Equal(1, (await FileManagerAsync(admin, "GetFileById")).GetProperty("result").GetInt32());
            Assert.Equal(701, (await FileManagerAsync(admin, "GetFileById", ("fileId", "999999"))).GetProperty("result").GetInt32());
            Assert.Equal("fileId format error", (await FileManagerAsync(admin, "CheckOutFileVersion", ("fileId", "x"))).GetProperty("errorString").GetString());
        }

        [Fact]
        public async Task VersionCreateTypeStorageNameAndConvertedFileAreKept()
        {
            string admin = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);
            int fileId = await UploadAsync(admin, "kept");
            string fileVerId = (await FileManagerAsync(admin, "GetFileById", ("fileId", fileId.ToString()))).GetProperty("file").GetProperty("FileLastVerId").GetInt32().ToString();

            JsonElement createType = await FileManagerAsync(admin, "UpdateFileVerFileCreateType", ("fileVerId", fileVerId), ("fileCreateType", "1"));
            await FileManagerAsync(admin, "UpdateFileVerStorageInfo_FA", ("fileVerId", fileVerId), ("filePhyStorageName", "ab/cd.dat"), ("dirId", "3"));
            JsonElement version = (await FileManagerAsync(admin, "GetFileVerById", ("fileVerId", fileVerId))).GetProperty("fileVer");
            await server.ExecuteAsync($"insert into DmsFileVerGuid (FileVerId, ConvKey, FileExtName) values ({fileVerId}, 'conv-{fileVerId}', '.pdf')");
            JsonElement converted = await FileManagerAsync(admin, "GetFileVerGuid", ("convKey", "conv-" + fileVerId));

            Assert.Equal(0, createType.GetProperty("result").GetInt32());
            Assert.Equal(1, version.GetProperty("File_CreateType").GetInt32());
            Assert.Equal("ab/cd.dat", version.GetProperty("FilePhyStorageName").GetString());
            Assert.Equal(3, version.GetProperty("Dir_Id").GetInt32());
            Assert.Equal(".pdf", JsonDocument.Parse(converted.GetProperty("data").GetString()).RootElement.GetProperty("FileExtName").GetString());
            Assert.Equal(701, (await FileManagerAsync(admin, "GetFileVerGuid", ("convKey", "no-such"))).GetProperty("result").GetInt32());
        }

        [Fact]
        public async Task ConflictFileSavedOverTheOriginalEndsItsConflict()
        {
            string admin = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);
            int original = await UploadAsync(admin, "theirs");
            int copy = await UploadAsync(admin, "mine");

            JsonElement created = await FileManagerAsync(admin, "CreateConflictData", ("userId", "9001"), ("originalFileId", original.ToString()), ("originalFileVerId", "0"),
                ("clientIP", "10.0.0.1"), ("clientType", "1"), ("macAddress", "m"), ("conflictFileId", copy.ToString()), ("conflictType", "2"));
            JsonElement listed = await FileManagerAsync(admin, "GetConflictListByUserIdFileId", ("userId", "9001"), ("originalFileId", original.ToString()));
            JsonElement upgraded = await FileManagerAsync(admin, "UpgradeFileByConflictFile", ("conflictId", created.GetProperty("conflictId").GetInt32().ToString()));
            JsonElement count = await FileManagerAsync(admin, "GetConflictCountByUserIdFileId", ("userId", "9001"), ("originalFileId", original.ToString()));

            Assert.Equal(copy, listed.GetProperty("dataList")[0].GetProperty("ConflictFileId").GetInt32());
            Assert.EndsWith("\\" + listed.GetProperty("dataList")[0].GetProperty("OriginalFileName").GetString(), listed.GetProperty("dataList")[0].GetProperty("OriginalFileNamePath").GetString());
            Assert.Equal(0, upgraded.GetProperty("result").GetInt32());
            Assert.Equal(0, count.GetProperty("dataCount").GetInt32());
            Assert.Equal("mine", Encoding.UTF8.GetString(await server.DownloadAsync(admin, original)));
            Assert.Equal(701, (await FileManagerAsync(admin, "GetFileById", ("fileId", copy.ToString()))).GetProperty("result").GetInt32());
            Assert.Equal(701, (await FileManagerAsync(admin, "DiscardSaveConflictFile", ("conflictId", "999999"))).GetProperty("result").GetInt32());
        }

        [Fact]
        public async Task FileWithCodeRulesIsATemplateUntilDeleted()
        {
            string admin = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);
            int fileId = await UploadAsync(admin, "template");
            string name = (await FileManagerAsync(admin, "GetFileById", ("fileId", fileId.ToString()))).GetProperty("file").GetProperty("FileName").GetString();

            JsonElement set = await FileManagerAsync(admin, "SetFileTemplateCodeGenRules", ("fileId", fileId.ToString()), ("tempCodeGenRules", "[{\"part\":\"DOC-\"}]"));
            JsonElement rules = await FileManagerAsync(admin, "GetFileTempCodeGenRulesById", ("fileId", fileId.ToString()));
            JsonElement found = await FileManagerAsync(admin, "GetFileTemplate", ("templateName", name.Substring(0, 8)));
            JsonElement deleted = await FileManagerAsync(admin, "DeleteFileTemplate", ("templateNames", "," + name + ",no-such"), ("fileNames", "," + name + ",no-such"));

            Assert.Equal(0, set.GetProperty("result").GetInt32());
            Assert.Equal("DOC-", rules.GetProperty("codeRules")[0].GetProperty("part").GetString());
            Assert.Equal(name, found.GetProperty("FileTemplates")[0].GetProperty("TemplateName").GetString());
            Assert.Equal(new[] { 0, 701 }, deleted.GetProperty("result").EnumerateArray().Select(r => r.GetProperty("nResult").GetInt32()));
            Assert.Equal(JsonValueKind.Null, (await FileManagerAsync(admin, "GetFileTemplate", ("templateName", name))).GetProperty("FileTemplates").ValueKind);
        }

        [Fact]
        public async Task ExtractionTasksAreHandedOutOnceAndTimedOutOnesWaitAgain()
        {
            string admin = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);
            await server.ExecuteAsync("insert into DmsContentExtract (FileId, FileVerId, RegionId, ExtractType, ExtractState, CreateTime, TimeOut) values (1, 88001, 77, 1, 0, NOW(), 0), (1, 88002, 77, 1, 0, NOW(), 0)");

            JsonElement first = await FileManagerAsync(admin, "GetFileExtractContents", ("regionId", "77"), ("limit", "1"), ("extractType", "1"), ("timeOut", "0"));
            JsonElement second = await FileManagerAsync(admin, "GetFileExtractContents", ("regionId", "77"), ("limit", "5"), ("extractType", "1"), ("timeOut", "600"));
            JsonElement[] taken = JsonDocument.Parse(first.GetProperty("data").GetString()).RootElement.EnumerateArray().ToArray();
            string done = "[{\"Id\":" + taken[0].GetProperty("Id").GetInt32() + ",\"ExtractState\":2,\"Content\":\"the text\"}]";
            JsonElement updated = await FileManagerAsync(admin, "UpdateContentExtractTask", ("contentJson", done));
            JsonElement reset = await FileManagerAsync(admin, "ResetFileExtractContentsByTimeOut");
            JsonElement read = await FileManagerAsync(admin, "GetFileExtractContentByFileVerId", ("file_verid", "88001"));

            Assert.Single(taken);
            Assert.Equal(88002, JsonDocument.Parse(second.GetProperty("data").GetString()).RootElement[0].GetProperty("FileVerId").GetInt32());
            Assert.Equal(0, updated.GetProperty("result").GetInt32());
            Assert.Equal(0, reset.GetProperty("count").GetInt32());
            Assert.Equal("the text", JsonDocument.Parse(read.GetProperty("data").GetString()).RootElement.GetProperty("Content").GetString());
            Assert.Equal(2, (await FileManagerAsync(admin, "ResetFileExtractContents")).GetProperty("count").GetInt32());
        }

        [Fact]
        public async Task EncryptionsOfTheRegionInTheStatesAreListedUpToTopNum()
        {
            string admin = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);
            await server.ExecuteAsync("insert into DmsEncryption (FileId, FileVerId, RegionId, FileState, EncryptState, CreateTime) values (1, 99001, 66, 0, 1, NOW()), (1, 99002, 66, 0, 1, NOW()), (1, 99003, 66, 0, 2, NOW())");

            JsonElement top = await FileManagerAsync(admin, "SelectFileList", ("topNum", "1"), ("regionId", "66"), ("filestate", "0"), ("encryptstate", "1"));
            JsonElement all = await FileManagerAsync(admin, "SelectFileList", ("topNum", "10"), ("regionId", "66"), ("filestate", "0"), ("encryptstate", "1"));

            Assert.Equal(99001, top.GetProperty("data").EnumerateArray().Single().GetProperty("FileVerId").GetInt32());
            Assert.Equal(new[] { 99001, 99002 }, all.GetProperty("data").EnumerateArray().Select(e => e.GetProperty("FileVerId").GetInt32()));
        }

        private Task<JsonElement> FileManagerAsync(string token, string fun, params (string Name, string Value)[] fields)
        {
            return server.WebCoreAsync("FileManager", fun, token, fields);
        }

        private async Task<int> UploadAsync(string token, string content)
        {
            JsonElement upload = await server.UploadAsync(token, 7, Guid.NewGuid().ToString("N") + ".txt", Encoding.UTF8.GetBytes(content));
            return upload.GetProperty("files")[0].GetProperty("fileId").GetInt32();
        }

        /// <summary>
        /// Writes a plain user of the account with password "Pass@1234" and signs it in.
        /// </summary>
        private async Task<string> CreateUserAsync(string account)
        {
            await server.ExecuteAsync("INSERT INTO UserModel (ID, Account, Name, Password, Status, Role, Gender, PasswordWrongCount, EnablePersonFolder, MaxFolderSzie, PasswordLastChangeTime, CreateTime) "
                + $"VALUES ('{Guid.NewGuid():N}', '{account}', '{account}', UPPER(MD5('{Password}')), 0, 0, 0, 0, 0, 0, NOW(), NOW())");
            return await server.SignInAsync(account, Password);
        }
    }
}
