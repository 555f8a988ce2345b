using System.Linq;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using Xunit;

namespace MelvoZa.Tests
{
    /// <summary>
    /// The storage handlers the file agents call: where a version is stored, its stored file (file entity)
    /// moved and deleted, and their refusals; storage servers with their areas and directories.
    /// </summary>
    [Collection("server")]
    public class StorageManagerTests
    {
        private readonly ServerFixture server;

        public StorageManagerTests(ServerFixture server)
        {
            this.server = server;
        }

        [Fact]
        public async Task StoredFileOfAVersionIsFoundMeasuredMovedAndDeleted()
        {
            string token = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);
            string verId = (await server.UploadAsync(token, 1, "stored.txt", Encoding.UTF8.GetBytes("stored data"))).GetProperty("files")[0].GetProperty("fileVerId").GetInt32().ToString();

            JsonElement info = (await server.WebCoreAsync("StorageManager", "GetFileStorageInfo", token, ("fileVerId", verId), ("regionId", "1"))).GetProperty("fileStorageInfo");
            string entity = info.GetProperty("FileEntityId").GetString();
            Assert.Equal(11, info.GetProperty("FileSize").GetInt64());
            JsonElement realSize = await server.WebCoreAsync("StorageManager", "GetFileRealSize", token, ("fileVerId", verId), ("regionId", "1"));
            Assert.Equal(11, realSize.GetProperty("fileRealSize").GetInt64());
            Assert.Equal(0, realSize.GetProperty("result").GetInt32());
            Assert.Equal(0, (await server.WebCoreAsync("StorageManager", "UpdateFileEntityInfoPath", token, ("fileEntityId", entity), ("storagePath", "moved/" + verId))).GetProperty("result").GetInt32());
            Assert.False((await server.WebCoreAsync("StorageManager", "CheckFileEntityExists", token, ("fileEntityId", entity))).GetProperty("exists").GetBoolean());
            Assert.True((await server.WebCoreAsync("StorageManager", "CheckFileEntityExists", token, ("fileEntityId", "moved/" + verId))).GetProperty("exists").GetBoolean());
            Assert.Equal(0, (await server.WebCoreAsync("StorageManager", "DeleteFileEntityByEntityIds", token, ("entityIds", "moved/" + verId))).GetProperty("result").GetInt32());
            Assert.False((await server.WebCoreAsync("StorageManager", "CheckFileEntityExists", token, ("fileEntityId", "moved/" + verId))).GetProperty("exists").GetBoolean());
        }

        [Fact]
        public async Task StorageServersWithAnAreaAndTheirDirectoriesAreSavedListedAndDeletedTogether()
        {
            string token = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);
            string name = System.Guid.NewGuid().ToString("N");
            (string, string)[] serverFields = { ("stSvrType", "0"), ("regionId", "1"), ("stSvrAddr", "127.0.0.1"), ("stSvrPort", "0"), ("stSvrUserName", ""), ("stSvrPwd", "") };
            string first = (await server.WebCoreAsync("StorageManager", "SaveStorageServer", token, serverFields.Append(("stSvrName", "a" + name)).ToArray())).GetProperty("newStrgServerId").GetInt32().ToString();
            string second = (await server.WebCoreAsync("StorageManager", "SaveStorageServer", token, serverFields.Append(("stSvrName", "b" + name)).ToArray())).GetProperty("newStrgServerId").GetInt32().ToString();
            string area = (await server.WebCoreAsync("StorageManager", "SaveStorageArea", token, ("strgAreaId", "0"), ("strgAreaName", name), ("strgAreaType", "0"), ("strgAreaAsignModel", "0"), ("regionId", "1"))).GetProperty("newAreaId").GetInt32().ToString();
            await server.WebCoreAsync("StorageManager", "SaveStorageDirectory", token, ("strgAreaId", area), ("strgDirId", ","), ("strgDirPath", "/tmp/" + name + "/a,/tmp/" + name + "/b"), ("strgDirSortOrder", "1,2"), ("strgDirMaxSize", "100,200"), ("strgServerId", first + "," + second), ("strgUserName", ","), ("strgUserPwd", ","), ("stSvrdirType", "0,0"));

            JsonElement directories = (await server.WebCoreAsync("StorageManager", "LoadDirectoryByAreaId", token, ("areaId", area))).GetProperty("directoryList");
            Assert.Equal(new[] { first, second }, directories.EnumerateArray().Select(d => d.GetProperty("ServerId").GetInt32().ToString()));
            string dirIds = string.Join(",", directories.EnumerateArray().Select(d => d.GetProperty("DirId").GetInt32()));
            Assert.Equal(0, (await server.WebCoreAsync("StorageManager", "DeleteStorageDirs", token, ("strgDirIds", dirIds), ("areaId", area))).GetProperty("result").GetInt32());
            Assert.Equal(0, (await server.WebCoreAsync("StorageManager", "DeleteStorageAreas", token, ("strgAreaIds", area))).GetProperty("result").GetInt32());
            Assert.Equal(0, (await server.WebCoreAsync("StorageManager", "DeleteStorageServers", token, ("strgServerId", first + "," + second))).GetProperty("result").GetInt32());
            Assert.DoesNotContain(name, (await server.WebCoreAsync("StorageManager", "GetServersByRegionId", token, ("regionId", "1"))).ToString());
        }

        [Fact]
        public async Task DecryptionReportOfTheEngineIsInItsListOfFilesByState()
        {
            string token = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);
            string verId = (await server.UploadAsync(token, 1, "plain.txt", Encoding.UTF8.GetBytes("plain"))).GetProperty("files")[0].GetProperty("fileVerId").GetInt32().ToString();
            (string, string)[] report = { ("fileVerId", verId), ("sourceRegionId", "1"), ("fileciphertext", "false"), ("isHistoryStorage", "false"), ("isCipher", "false") };

            JsonElement done = await server.WebCoreAsync("StorageManager", "DecryptionToObjectStorageComplete", token, report.Append(("status", "0")).ToArray());
            JsonElement doneList = await server.WebCoreAsync("FileManager", "SelectFileList", token, ("topNum", "1000"), ("regionId", "1"), ("filestate", "0"), ("encryptstate", "0"));
            await server.WebCoreAsync("StorageManager", "DecryptionToObjectStorageComplete", token, report.Append(("status", "256")).ToArray());
            JsonElement failedList = await server.WebCoreAsync("FileManager", "SelectFileList", token, ("topNum", "1000"), ("regionId", "1"), ("filestate", "0"), ("encryptstate", "256"));

            Assert.Equal(0, done.GetProperty("result").GetInt32());
            Assert.Contains(doneList.GetProperty("data").EnumerateArray(), e => e.GetProperty("FileVerId").GetInt32().ToString() == verId);
            Assert.Contains(failedList.GetProperty("data").EnumerateArray(), e => e.GetProperty("FileVerId").GetInt32().ToString() == verId);
        }

        [Fact]
        public async Task StorageHandlersRefuseMissingIdsAndPathsOutOfTheStorage()
        {
            string token = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);
            string verId = (await server.UploadAsync(token, 1, "kept.txt", Encoding.UTF8.GetBytes("kept"))).GetProperty("files")[0].GetProperty("fileVerId").GetInt32().ToString();

            Assert.Equal(7, (await server.WebCoreAsync("StorageManager", "GetFileStorageInfo", token, ("regionId", "1"))).GetProperty("result").GetInt32());
            Assert.Equal(7, (await server.WebCoreAsync("StorageManager", "UpdateFileEntityInfoPath", token, ("fileEntityId", "files/" + verId), ("storagePath", "../../outside"))).GetProperty("result").GetInt32());
            Assert.True((await server.WebCoreAsync("StorageManager", "CheckFileEntityExists", token, ("fileEntityId", "files/" + verId))).GetProperty("exists").GetBoolean());
            Assert.Equal(7, (await server.WebCoreAsync("StorageManager", "DeleteFileEntityByEntityIds", token)).GetProperty("result").GetInt32());
            Assert.Equal(7, (await server.WebCoreAsync("StorageManager", "GegRegionStorageRule", token, ("regionId", "1"))).GetProperty("result").GetInt32());
            Assert.Equal(3001, (await server.WebCoreAsync("StorageManager", "GegRegionStorageRule", token, ("fileStorageType", "1"))).GetProperty("result").GetInt32());
            Assert.Equal(908, (await server.WebCoreAsync("StorageManager", "CreateNewStorageAndDisableOldStorage", token, ("regionId", "1"))).GetProperty("result").GetInt32());
        }
    }
}
