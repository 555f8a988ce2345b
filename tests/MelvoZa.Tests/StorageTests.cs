using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text.Json;
using System.Threading.Tasks;
using Xunit;

namespace MelvoZa.Tests
{
    /// <summary>
    /// Storages of the region and the storage rules that pick one for an upload; regions, their client
    /// address segments and synchronisation settings; sync client strategies and import plans; client packages.
    /// </summary>
    [Collection("server")]
    public class StorageTests
    {
        private readonly ServerFixture server;

        public StorageTests(ServerFixture server)
        {
            this.server = server;
        }

        [Fact]
        public async Task FileUploadedUnderAnAppliedFolderRuleLandsInTheRuleStorage()
        {
            string token = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);
            string secondPath = Path.Combine(Path.GetTempPath(), "melvoza-storage-" + Guid.NewGuid().ToString("N"));
            JsonElement created = await WebCoreAsync(token, "RegionStorageManager", "CreateRegionStorage", ("regionId", "1"), ("storagePath", secondPath), ("storageName", "Second"), ("storagePlatform", "1"));
            Assert.Equal(0, created.GetProperty("result").GetInt32());
            string storageId = created.GetProperty("storageId").GetInt32().ToString();
            string ruleId = (await WebCoreAsync(token, "RegionStorageManager", "GetStorageRuleByStorageId", ("storageId", storageId))).GetProperty("rule").GetProperty("RuleId").GetInt32().ToString();
            await WebCoreAsync(token, "RuleManagements", "CreateRuleConditionGroup", ("RuleId", ruleId), ("GroupId", "0"), ("GroupName", "folder"), ("andIsOr", "0"));
            string groupId = (await WebCoreAsync(token, "RuleManagements", "GetRuleConditionGroupByRuleId", ("ruleId", ruleId))).GetProperty("result")[0].GetProperty("GroupId").GetInt32().ToString();
            string condition = "{\"GroupId\":" + groupId + ",\"InputObject\":\"FolderInput\",\"CompareAttr\":\"FolderId\",\"CompareValue\":\"1\",\"MemberType\":0,\"RuleCondintionComparator\":0}";
            Assert.Equal(0, (await WebCoreAsync(token, "RuleManagements", "CreateRuleCondition", ("ruleData", condition))).GetProperty("result").GetInt32());

            int beforeApply = await UploadAsync(token, "1", "before.txt");
            Assert.Equal(0, (await WebCoreAsync(token, "RuleManagements", "ApplyRule", ("ruleId", ruleId), ("storageRuleType", "4"))).GetProperty("result").GetInt32());
            int afterApply = await UploadAsync(token, "1", "after.txt");

            Assert.False(File.Exists(Path.Combine(secondPath, "files", beforeApply.ToString())));
            Assert.Equal("after.txt", File.ReadAllText(Path.Combine(secondPath, "files", afterApply.ToString())));
            JsonElement storages = (await WebCoreAsync(token, "RegionStorageManager", "GetRegionStorageByRegionId", ("regionId", "1"))).GetProperty("RegionStorageList");
            Assert.Equal(1, storages.EnumerateArray().Single(s => s.GetProperty("StorageId").GetInt32().ToString() == storageId).GetProperty("FileTotalCount").GetInt32());
        }

        [Fact]
        public async Task RuleOfTwoConditionsSendsOnlyTheUploadsMeetingBothToItsStorage()
        {
            string token = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);
            string path = Path.Combine(Path.GetTempPath(), "melvoza-storage-" + Guid.NewGuid().ToString("N"));
            string storageId = (await WebCoreAsync(token, "RegionStorageManager", "CreateRegionStorage", ("regionId", "1"), ("storagePath", path), ("storageName", "Large"), ("storagePlatform", "1"))).GetProperty("storageId").GetInt32().ToString();
            string ruleId = (await WebCoreAsync(token, "RegionStorageManager", "GetStorageRuleByStorageId", ("storageId", storageId))).GetProperty("rule").GetProperty("RuleId").GetInt32().ToString();
            string folderId = (await WebCoreAsync(token, "WebClient", "CreateFolder", ("parentFolderId", "1"), ("name", "Large " + Guid.NewGuid().ToString("N")))).GetProperty("folder").GetProperty("id").GetInt32().ToString();
            await WebCoreAsync(token, "RuleManagements", "CreateRuleConditionGroup", ("RuleId", ruleId), ("GroupId", "0"), ("GroupName", "large files of the folder"), ("andIsOr", "0"));
            string groupId = (await WebCoreAsync(token, "RuleManagements", "GetRuleConditionGroupByRuleId", ("ruleId", ruleId))).GetProperty("result")[0].GetProperty("GroupId").GetInt32().ToString();
            await WebCoreAsync(token, "RuleManagements", "CreateRuleCondition", ("ruleData", "{\"GroupId\":" + groupId + ",\"InputObject\":\"FolderInput\",\"CompareAttr\":\"FolderId\",\"CompareValue\":\"" + folderId + "\",\"MemberType\":0,\"RuleCondintionComparator\":0}"));
            await WebCoreAsync(token, "RuleManagements", "CreateRuleCondition", ("ruleData", "{\"GroupId\":" + groupId + ",\"InputObject\":\"FileInput\",\"CompareAttr\":\"FileSize\",\"CompareValue\":\"10\",\"MemberType\":0,\"RuleCondintionComparator\":2,\"RuleConditionAndOr\":0}"));
            Assert.Equal(0, (await WebCoreAsync(token, "RuleManagements", "ApplyRule", ("ruleId", ruleId), ("storageRuleType", "4"))).GetProperty("result").GetInt32());

            await UploadAsync(token, folderId, "s.txt");
            int large = await UploadAsync(token, folderId, "a-much-longer-name.txt");
            await UploadAsync(token, "1", "another-long-name.txt");

            Assert.Equal(new[] { large.ToString() }, Directory.GetFiles(Path.Combine(path, "files")).Select(Path.GetFileName));
        }

        [Fact]
        public async Task RuleOfANewCatalogBesideTheStorageRulesOneAndItsScopeStorageRuleAreKeptChangedAndDeleted()
        {
            string token = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);
            string name = Guid.NewGuid().ToString("N");
            Assert.Equal(0, (await WebCoreAsync(token, "RuleManagements", "CreateRuleCatalog", ("CatalogName", name))).GetProperty("result").GetInt32());
            JsonElement catalogs = (await WebCoreAsync(token, "RuleManagements", "GetAllRuleCatalog")).GetProperty("result");
            Assert.Equal("Storage", catalogs.EnumerateArray().Single(c => c.GetProperty("CatalogId").GetInt32() == 1).GetProperty("CatalogName").GetString());
            string catalogId = catalogs.EnumerateArray().Single(c => c.GetProperty("CatalogName").GetString() == name).GetProperty("CatalogId").GetInt32().ToString();
            (string, string)[] rule = { ("RuleId", "0"), ("CatalogId", catalogId), ("RuleName", "scope " + name), ("RuleContent", ""), ("RuleDescription", ""), ("RuleValue", "1") };
            Assert.Equal(0, (await WebCoreAsync(token, "RuleManagements", "CreateRule", rule.Append(("IsCustomRule", "0")).ToArray())).GetProperty("result").GetInt32());
            string ruleId = (await WebCoreAsync(token, "RuleManagements", "GetRuleByRuleCatalogId", ("RuleCatalogId", catalogId))).GetProperty("result")[0].GetProperty("RuleId").GetInt32().ToString();
            await WebCoreAsync(token, "RuleManagements", "UpdateRule", rule.Skip(1).Append(("RuleId", ruleId)).Append(("IsCustomRule", "1")).ToArray());
            Assert.Equal(1, (await WebCoreAsync(token, "RuleManagements", "GetRuleByRuleId", ("RuleId", ruleId))).GetProperty("result").GetProperty("RuleType").GetInt32());

            Assert.Equal(1, (await WebCoreAsync(token, "StorageRules", "CreateStorageRule", ("RuleId", ruleId), ("RuleSort", "1"), ("StorageRuleType", "0"))).GetProperty("result").GetInt32());
            JsonElement scope = (await WebCoreAsync(token, "StorageRules", "GetStorageRuleByStorageRuleType", ("storageRuleType", "0"))).GetProperty("result").EnumerateArray().Single(r => r.GetProperty("RuleId").GetInt32().ToString() == ruleId);
            Assert.Equal("scope " + name, scope.GetProperty("Rule").GetProperty("RuleName").GetString());
            string storageRuleId = scope.GetProperty("StorageRuleId").GetInt32().ToString();
            Assert.Equal(1, (await WebCoreAsync(token, "StorageRules", "DeleteStorageRule", ("storageRuleId", storageRuleId))).GetProperty("result").GetInt32());
            Assert.Equal(0, (await WebCoreAsync(token, "StorageRules", "DeleteStorageRule", ("storageRuleId", storageRuleId))).GetProperty("result").GetInt32());
            Assert.Equal(1, (await WebCoreAsync(token, "StorageRules", "GetStorageRuleByStorageRuleType", ("storageRuleType", "4"))).GetProperty("result").GetInt32());
            Assert.Equal(0, (await WebCoreAsync(token, "RuleManagements", "DeleteRuleCatalogByCatalogId", ("CatalogId", catalogId))).GetProperty("result").GetInt32());
        }

        [Fact]
        public async Task StorageIsRenamedAndDeletedOnceAndItsRuleWithIt()
        {
            string token = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);
            string path = Path.Combine(Path.GetTempPath(), "melvoza-storage-" + Guid.NewGuid().ToString("N"));
            string storageId = (await WebCoreAsync(token, "RegionStorageManager", "CreateRegionStorage", ("regionId", "1"), ("storagePath", path), ("storageName", "Old"), ("storagePlatform", "1"))).GetProperty("storageId").GetInt32().ToString();
            await WebCoreAsync(token, "RegionStorageManager", "GetStorageRuleByStorageId", ("storageId", storageId));

            Assert.Equal(0, (await WebCoreAsync(token, "RegionStorageManager", "UpdateRegionStorage", ("storageId", storageId), ("storageName", "New"))).GetProperty("result").GetInt32());
            Assert.Equal("New", (await WebCoreAsync(token, "RegionStorageManager", "GetRegionStorageById", ("storageId", storageId))).GetProperty("RegionStorageInfo").GetProperty("StorageName").GetString());
            Assert.Equal(0, (await WebCoreAsync(token, "RegionStorageManager", "DeleteRegionStorageById", ("storageId", storageId))).GetProperty("result").GetInt32());
            Assert.Equal(902, (await WebCoreAsync(token, "RegionStorageManager", "DeleteRegionStorageById", ("storageId", storageId))).GetProperty("result").GetInt32());
            Assert.DoesNotContain((await WebCoreAsync(token, "RuleManagements", "GetRuleByRuleCatalogId", ("RuleCatalogId", "1"))).GetProperty("result").EnumerateArray(), r => r.GetProperty("RuleValue").GetString() == storageId);
        }

        [Fact]
        public async Task StorageSyncSettingOfAFolderIsSavedReadAndRemovedWhenEmpty()
        {
            string token = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);
            string folderId = (await WebCoreAsync(token, "WebClient", "CreateFolder", ("parentFolderId", "1"), ("name", "Sync " + Guid.NewGuid().ToString("N")))).GetProperty("folder").GetProperty("id").GetInt32().ToString();

            Assert.Equal(0, (await WebCoreAsync(token, "StorageSyncManager", "ChangeStorageSyncCfg", ("folderId", folderId), ("storageSyncCfg", "{\"regionIds\":[1]}"))).GetProperty("result").GetInt32());
            Assert.Equal("{\"regionIds\":[1]}", (await WebCoreAsync(token, "StorageSyncManager", "GetFolderCfg", ("folderId", folderId))).GetProperty("storageSyncCfg").GetString());
            Assert.Equal(0, (await WebCoreAsync(token, "StorageSyncManager", "ChangeStorageSyncCfg", ("folderId", folderId), ("storageSyncCfg", ""))).GetProperty("result").GetInt32());
            Assert.False((await WebCoreAsync(token, "StorageSyncManager", "GetFolderCfg", ("folderId", folderId))).TryGetProperty("storageSyncCfg", out _));
        }

        [Fact]
        public async Task StorageWithoutPathOrRegionAndRuleWithoutTypeOrIdAreRefused()
        {
            string token = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);

            Assert.Equal(908, (await WebCoreAsync(token, "RegionStorageManager", "CreateRegionStorage", ("regionId", "1"), ("storagePath", ""), ("storagePlatform", "1"))).GetProperty("result").GetInt32());
            Assert.Equal(3001, (await WebCoreAsync(token, "RegionStorageManager", "CreateRegionStorage", ("regionId", "999"), ("storagePath", "/tmp/x"), ("storagePlatform", "1"))).GetProperty("result").GetInt32());
            Assert.Equal(4106, (await WebCoreAsync(token, "RuleManagements", "ApplyRule", ("ruleId", "1"))).GetProperty("result").GetInt32());
            Assert.Equal(4207, (await WebCoreAsync(token, "RuleManagements", "ApplyRule", ("storageRuleType", "4"))).GetProperty("result").GetInt32());
        }

        [Fact]
        public async Task ClientAddressSegmentOfARegionGivesAClientThereThatRegionAndMalformedOnesAreRefused()
        {
            string token = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);

            JsonElement created = await WebCoreAsync(token, "RegionIpSegmentManager", "CreateRegionIpSegment", ("regionId", "1"), ("ipSegment", "127.0.0.0/8"));
            Assert.Equal(0, created.GetProperty("result").GetInt32());
            JsonElement segments = (await WebCoreAsync(token, "RegionIpSegmentManager", "GetRegionIpSegmentByRegionId", ("regionId", "1"))).GetProperty("regionIpSegmentList");
            Assert.Contains(segments.EnumerateArray(), s => s.GetProperty("IPSegment").GetString() == "127.0.0.0/8");
            JsonElement uploadRule = (await WebCoreAsync(token, "StorageManager", "GetUploadRuleResult", ("folderId", "1"), ("fileSize", "10"))).GetProperty("RuleStorageResult");
            Assert.Equal(1, uploadRule.GetProperty("RegionId").GetInt32());
            Assert.Equal(7, (await WebCoreAsync(token, "RegionIpSegmentManager", "CreateRegionIpSegment", ("regionId", "1"), ("ipSegment", "10.0.0.9-10.0.0.1"))).GetProperty("result").GetInt32());
            Assert.Equal(3001, (await WebCoreAsync(token, "RegionIpSegmentManager", "CreateRegionIpSegment", ("regionId", "999"), ("ipSegment", "10.0.0.1"))).GetProperty("result").GetInt32());
        }

        [Fact]
        public async Task BranchRegionNeedsTheRegisterCodeAndALicenceAndTheMainRegionStays()
        {
            string token = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);
            string code = (await WebCoreAsync(token, "RegionManager", "UpdateRegisterCode")).GetProperty("registerCode").GetString();

            Assert.Equal(3005, (await WebCoreAsync(token, "RegionManager", "InitRegionServerInfo", ("registerCode", "wrong"), ("regionName", "Branch"), ("regionServer", "http://127.0.0.1:8080"))).GetProperty("result").GetInt32());
            Assert.Equal(3003, (await WebCoreAsync(token, "RegionManager", "InitRegionServerInfo", ("registerCode", code), ("regionName", "Branch"), ("regionServer", "http://127.0.0.1:8080"))).GetProperty("result").GetInt32());
            Assert.Equal(3002, (await WebCoreAsync(token, "RegionManager", "DeleteRegionById", ("regionId", "1"))).GetProperty("result").GetInt32());
            Assert.Single((await WebCoreAsync(token, "RegionManager", "GetAllRegions")).GetProperty("regions").EnumerateArray());
        }

        [Fact]
        public async Task SyncPlanSettingsAreSavedReadAndDeleted()
        {
            string token = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);

            Assert.Equal(0, (await WebCoreAsync(token, "RegionSyncConfigManager", "Save", ("planId", "5"), ("byteSize", "1024"), ("threadCount", "3"), ("beginDate", "2026-01-01T00:00"))).GetProperty("result").GetInt32());
            Assert.Equal(3, (await WebCoreAsync(token, "RegionSyncConfigManager", "GetThreadCount", ("planId", "5"))).GetProperty("data").GetInt32());
            Assert.Equal(0, (await WebCoreAsync(token, "RegionSyncConfigManager", "Delete", ("planId", "5"))).GetProperty("result").GetInt32());
            Assert.Equal(-1, (await WebCoreAsync(token, "RegionSyncConfigManager", "GetByteSize", ("planId", "5"))).GetProperty("result").GetInt32());
        }

        [Fact]
        public async Task ClientPackagePlacedInTheClientFolderIsListedAndDownloadsAndNoPathLeavesIt()
        {
            string token = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);
            string package = Path.Combine(server.ServerFolder, "wwwroot", "client", "VBoxMac.dmg");
            File.WriteAllText(package, "mac package");
            string released = Path.Combine(server.ServerFolder, "wwwroot", "external", "client", "MacClient-VBoxMac_9.9.9.dmg");
            Directory.CreateDirectory(Path.GetDirectoryName(released));
            File.WriteAllText(released, "released mac package");
            try
            {
                HttpResponseMessage download = await server.Client.GetAsync("/Client/Download?type=3&token=" + token);
                Assert.Equal("mac package", await download.Content.ReadAsStringAsync());
                await server.ExecuteAsync($"insert into DmsUpdatedVersion (VersionId, ClientType, VersionNumber, ReleaseTime, Remarks, FileName) values ('{Guid.NewGuid():N}', 3, '9.9.9', now(), '', 'MacClient-VBoxMac_9.9.9.dmg')");
                JsonElement listed = JsonDocument.Parse(await server.Client.GetStringAsync("/Client/GetServerVersion?startegyType=3&packageType=2&token=" + token)).RootElement;
                Assert.Equal("MacClient-VBoxMac_9.9.9.dmg", listed.GetProperty("Data").GetProperty("FileName").GetString());
                download = await server.Client.GetAsync("/Client/Download?type=3&token=" + token);
                Assert.Equal("released mac package", await download.Content.ReadAsStringAsync());
                Assert.Equal("VBoxMac_9.9.9.dmg", download.Content.Headers.ContentDisposition.FileName);
                Assert.Equal("mac package", await server.Client.GetStringAsync("/Client/DownloadPack?fileName=VBoxMac.dmg"));
                Assert.Equal("{\"Result\":1}", await server.Client.GetStringAsync("/Client/DownloadPack?fileName=../appsettings.json"));
                JsonElement newVersion = JsonDocument.Parse(await server.Client.GetStringAsync("/Client/GetNewVersion?type=3&version=1.0.0.0&token=" + token)).RootElement;
                Assert.Equal(404, newVersion.GetProperty("Result").GetInt32());
            }
            finally
            {
                File.Delete(package);
                File.Delete(released);
            }
        }

        [Fact]
        public async Task SyncClientStrategyIsKeptListedWithItsFolderAndMembersAndRefusedWithoutNameOrFolder()
        {
            string token = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);

            Assert.Equal(0, (await WebCoreAsync(token, "ClientSyncManager", "AddClientSyncStrategy", ("name", "Docs"), ("serverFolderId", "1"), ("includeMembers", "1|1;"), ("clientName", "pc1"), ("recursive", "true"))).GetProperty("result").GetInt32());
            JsonElement strategy = (await WebCoreAsync(token, "ClientSyncManager", "GetAllSyncServerStrategy")).GetProperty("clientSync").EnumerateArray().Single(s => s.GetProperty("name").GetString() == "Docs");
            Assert.Equal("Company", strategy.GetProperty("serverFolderName").GetString());
            Assert.Equal("system", strategy.GetProperty("includeMembers")[0].GetProperty("memberName").GetString());
            Assert.True(strategy.GetProperty("recursive").GetBoolean());
            Assert.Equal(7, (await WebCoreAsync(token, "ClientSyncManager", "AddClientSyncStrategy", ("name", ""), ("serverFolderId", "1"))).GetProperty("result").GetInt32());
            Assert.Equal(7, (await WebCoreAsync(token, "ClientSyncManager", "AddClientSyncStrategy", ("name", "Bad"), ("serverFolderId", "999999"))).GetProperty("result").GetInt32());
            string id = strategy.GetProperty("id").GetInt32().ToString();
            Assert.Equal(0, (await WebCoreAsync(token, "ClientSyncManager", "DeleteClientSyncStrategy", ("id", id))).GetProperty("result").GetInt32());
            Assert.Equal(1, (await WebCoreAsync(token, "ClientSyncManager", "DeleteClientSyncStrategy", ("id", id))).GetProperty("result").GetInt32());
        }

        [Fact]
        public async Task ImportPlanRunBringsAFolderTreeFromDiskIntoAFolder()
        {
            string token = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);
            string source = Path.Combine(Path.GetTempPath(), "melvoza-import-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(source, "sub"));
            File.WriteAllText(Path.Combine(source, "a.txt"), "a");
            File.WriteAllText(Path.Combine(source, "sub", "b.txt"), "b");
            JsonElement folder = await WebCoreAsync(token, "WebClient", "CreateFolder", ("parentFolderId", "1"), ("name", "Import " + Guid.NewGuid().ToString("N")));
            string folderId = folder.GetProperty("folder").GetProperty("id").GetInt32().ToString();
            string plan = "{\"PlanName\":\"import\",\"SourcePath\":" + JsonSerializer.Serialize(source) + ",\"TargetFolderId\":" + folderId + "}";
            JsonElement added = await WebCoreAsync(token, "ImportSyncManager", "AddImportSyncPlan", ("sourceDirId", "1"), ("targetDirId", "1"), ("jsonImportSyncPlan", plan));
            Assert.Equal(0, added.GetProperty("result").GetInt32());

            Assert.Equal(0, (await WebCoreAsync(token, "ImportSyncManager", "InstantOperation", ("jobId", added.GetProperty("jobId").GetInt32().ToString()), ("isRun", "true"))).GetProperty("result").GetInt32());
            string planId = added.GetProperty("planId").GetInt32().ToString();
            JsonElement task = default;
            for (int i = 0; i < 60 && (task.ValueKind != JsonValueKind.Object || task.GetProperty("Status").GetInt32() == 0); i++)
            {
                await Task.Delay(500);
                (await WebCoreAsync(token, "ImportSyncManager", "GetFistImportSyncTaskByPlanId", ("planId", planId))).TryGetProperty("task", out task);
            }

            Assert.Equal(1, task.GetProperty("Status").GetInt32());
            JsonElement children = (await WebCoreAsync(token, "WebClient", "GetFolderChildren", ("fid", folderId), ("argsXml", ""))).GetProperty("docListInfo");
            Assert.Contains(children.GetProperty("FilesInfo").EnumerateArray(), f => f.GetProperty("name").GetString() == "a.txt");
            JsonElement counts = await WebCoreAsync(token, "ImportSyncManager", "GetTaskCompletedAndFailedFileCount", ("taskId", task.GetProperty("TaskId").GetInt32().ToString()));
            Assert.Equal(2, counts.GetProperty("completedCount").GetInt32());
            Assert.Equal(7, (await WebCoreAsync(token, "ImportSyncManager", "AddImportSyncPlan", ("sourceDirId", "1"), ("targetDirId", "1"), ("jsonImportSyncPlan", "{\"SourcePath\":\"/no/such/folder\",\"TargetFolderId\":" + folderId + "}"))).GetProperty("result").GetInt32());
        }

        [Fact]
        public async Task ImportPlansAreListedThoughTheRegionHasNoSharedFolder()
        {
            string token = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);
            string plan = "{\"PlanName\":\"{0}\",\"SourcePath\":" + JsonSerializer.Serialize(Path.GetTempPath()) + ",\"TargetFolderId\":1}";
            string[] names = { "list " + Guid.NewGuid().ToString("N"), "list " + Guid.NewGuid().ToString("N") };
            foreach (string name in names)
            {
                Assert.Equal(0, (await WebCoreAsync(token, "ImportSyncManager", "AddImportSyncPlan", ("sourceDirId", "1"), ("targetDirId", "1"), ("jsonImportSyncPlan", plan.Replace("{0}", name)))).GetProperty("result").GetInt32());
            }
            Assert.Equal(5003, (await WebCoreAsync(token, "ImportSyncManager", "AddImportSyncPlan", ("sourceDirId", "0"), ("targetDirId", "1"), ("jsonImportSyncPlan", plan.Replace("{0}", "no source")))).GetProperty("result").GetInt32());

            JsonElement list = await WebCoreAsync(token, "ImportSyncManager", "GetAllImportSyncPlan");
            Assert.Equal(0, list.GetProperty("result").GetInt32());
            JsonElement[] listed = list.GetProperty("plans").EnumerateArray().Where(p => p.GetProperty("PlanName").GetString().StartsWith("list ")).ToArray();
            Assert.Equal(names, listed.Select(p => p.GetProperty("PlanName").GetString()));
            Assert.All(listed, p => Assert.Equal(0, p.GetProperty("PlanSyncFilesCount").GetInt32()));
        }

        private async Task<int> UploadAsync(string token, string folderId, string fileName)
        {
            var content = new MultipartFormDataContent
            {
                { new StringContent(token), "token" },
                { new StringContent(folderId), "folderId" },
                { new ByteArrayContent(System.Text.Encoding.UTF8.GetBytes(fileName)), "file", fileName }
            };
            HttpResponseMessage response = await server.Client.PostAsync("/upload/tempfile", content);
            JsonElement result = JsonDocument.Parse(await response.Content.ReadAsStringAsync()).RootElement;
            Assert.Equal(0, result.GetProperty("result").GetInt32());
            return result.GetProperty("files")[0].GetProperty("fileVerId").GetInt32();
        }

        private async Task<JsonElement> WebCoreAsync(string token, string module, string fun, params (string Name, string Value)[] values)
        {
            var form = new Dictionary<string, string> { { "module", module }, { "fun", fun }, { "token", token } };
            foreach (var value in values)
            {
                form[value.Name] = value.Value;
            }
            HttpResponseMessage response = await server.Client.PostAsync("/WebCore", new FormUrlEncodedContent(form));
            return JsonDocument.Parse(await response.Content.ReadAsStringAsync()).RootElement;
        }
    }
}
