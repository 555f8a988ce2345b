using System;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using Xunit;

namespace MelvoZa.Tests
{
    /// <summary>
    /// The operation, sign-in and document logs read from the log index, and the log archive plan and records.
    /// </summary>
    [Collection("server")]
    public class LogOperationTests
    {
        private readonly ServerFixture server;

        public LogOperationTests(ServerFixture server)
        {
            this.server = server;
        }

        [Fact]
        public async Task OperationLogOfTheIndexListsUploadAndDeleteNewestFirstAndFiltersByType()
        {
            string token = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);
            int fileId = (await server.UploadAsync(token, 1, "optlogidx.txt", new byte[3])).GetProperty("files")[0].GetProperty("fileId").GetInt32();
            await server.WebCoreAsync("WebClient", "DeleteFolderFiles", token, ("files", fileId.ToString()));
            string today = DateTime.Now.ToString("yyyy-MM-dd");

            JsonElement all = await server.WebCoreAsync("LogOperationManager", "LoadLogOperationByCondition", token, ("OptSourceName", "optlogidx"), ("optTimeEndStr", today));
            JsonElement deletes = await server.WebCoreAsync("LogOperationManager", "LoadLogOperationByCondition", token, ("OptSourceId", fileId.ToString()), ("optType", "316,340"));
            JsonElement signIns = await server.WebCoreAsync("LogOperationManager", "GetSignInLog", token, ("optTimeEnd", DateTime.Now.AddMinutes(1).ToString("yyyy-MM-dd HH:mm:ss")), ("userAccount", ServerFixture.AdminAccount), ("optType", "10"), ("pageSize", "1"));

            Assert.Equal(new[] { 316, 301 }, all.GetProperty("logOpteration").EnumerateArray().Select(l => l.GetProperty("OptType").GetInt32()));
            Assert.Equal(2, all.GetProperty("totalCount").GetInt32());
            Assert.Equal(1, deletes.GetProperty("totalCount").GetInt32());
            Assert.Equal(fileId, deletes.GetProperty("logOpteration")[0].GetProperty("OptSourceId").GetInt32());
            Assert.EndsWith("(" + ServerFixture.AdminAccount + ")", signIns.GetProperty("logOpteration")[0].GetProperty("Account").GetString());
        }

        [Fact]
        public async Task DocumentLogNeedsNumbersAndListsTheFilesOperations()
        {
            string token = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);
            int fileId = (await server.UploadAsync(token, 1, "doclog.txt", new byte[3])).GetProperty("files")[0].GetProperty("fileId").GetInt32();

            JsonElement logs = await server.WebCoreAsync("LogOperationManager", "GetDocOperationLogs", token, ("entryType", "2"), ("entryId", fileId.ToString()));
            JsonElement folderLogs = await server.WebCoreAsync("LogOperationManager", "GetDocOperationLogs", token, ("entryType", "1"), ("entryId", fileId.ToString()));
            JsonElement bad = await server.WebCoreAsync("LogOperationManager", "GetDocOperationLogs", token, ("entryType", "x"), ("entryId", fileId.ToString()));

            Assert.Equal(301, logs.GetProperty("logs")[0].GetProperty("OptType").GetInt32());
            Assert.Equal(0, folderLogs.GetProperty("totalCount").GetInt32());
            Assert.Equal(7, bad.GetProperty("result").GetInt32());
        }

        [Fact]
        public async Task ArchivePlanIsSavedAndCheckedAndArchiveRecordsAreListedByName()
        {
            string token = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);
            JsonElement refused = await server.WebCoreAsync("LogOperationManager", "SaveLogArchiveConfig", token, ("isEnable", "true"), ("archiveDays", "0"), ("archiveCycle", "1"));
            await server.WebCoreAsync("LogOperationManager", "SaveLogArchiveConfig", token, ("isEnable", "true"), ("archiveDays", "90"), ("archiveCycle", "3"));
            await server.WebCoreAsync("LogOperationManager", "CreateLogArchiveRecord", token, ("regionId", "1"), ("storageId", "1"), ("fileName", "archive-a.zip"), ("fileKey", "k1"));
            await server.WebCoreAsync("LogOperationManager", "CreateLogArchiveRecord", token, ("regionId", "1"), ("storageId", "1"), ("fileName", "archive-b.zip"), ("fileKey", "k2"));

            JsonElement config = await server.WebCoreAsync("LogOperationManager", "GetLogArchiveConfig", token);
            JsonElement records = await server.WebCoreAsync("LogOperationManager", "GetLogArchiveRecordList", token, ("fileName", "archive-b"));

            Assert.Equal(7, refused.GetProperty("result").GetInt32());
            Assert.Equal(90, config.GetProperty("config").GetProperty("ArchiveDays").GetInt32());
            Assert.Equal(DateTime.Now.Year + 1 + "-01-01", config.GetProperty("nextRunTime").GetString());
            Assert.Equal(1, records.GetProperty("totalCount").GetInt32());
            Assert.Equal("k2", records.GetProperty("data")[0].GetProperty("FileKey").GetString());
        }

        [Fact]
        public async Task InstallLogFiltersByPluginTypeAndTime()
        {
            string token = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);
            await server.ExecuteAsync("DELETE FROM PluginInstallLog; INSERT INTO PluginInstallLog (InstallAddress, TargetVersion, PluginType, Statu, InstallTime) VALUES ('10.0.0.1', '5.1', 'office', '1', '2026-01-02'), ('10.0.0.2', '5.1', 'pdf', '1', '2026-01-03'), ('10.0.0.3', '5.2', 'office', '0', '2025-06-01')");

            JsonElement logs = await server.WebCoreAsync("LogOperationManager", "GetInstallLogs", token, ("pluginType", "office,cad"), ("optTimeStart", "2026-01-01"));

            Assert.Equal(1, logs.GetProperty("totalCount").GetInt32());
            Assert.Equal("10.0.0.1", logs.GetProperty("logs")[0].GetProperty("InstallAddress").GetString());
        }
    }
}
