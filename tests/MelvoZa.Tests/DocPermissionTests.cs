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
    /// The permissions of members on folders and files, as listing, download, rename and setting them read
    /// them; the permission sets they are given as; the security levels and conditions on folders; the reports.
    /// </summary>
    [Collection("server")]
    public class DocPermissionTests
    {
        private const int Read = 1 | 8 | 32;
        private readonly ServerFixture server;

        public DocPermissionTests(ServerFixture server)
        {
            this.server = server;
        }

        [Fact]
        public async Task GrantedReadListsAndDownloadsButRenameIsRefusedUntilRevoked()
        {
            string admin = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);
            (int folderId, int fileId) = await FolderWithFileAsync(admin);
            (string user, int userId) = await CreateUserAsync(null);

            Assert.False(await ListsAsync(user, 1, folderId));
            Assert.Equal(5, (await server.WebCoreAsync("WebClient", "GetFolderChildren", user, ("fid", folderId.ToString()))).GetProperty("result").GetInt32());

            Assert.Equal(0, await SetAsync(admin, folderId, 1, userId, 1, Read, ""));

            Assert.True(await ListsAsync(user, 1, folderId));
            Assert.True(await ListsAsync(user, folderId, fileId));
            Assert.Equal("inside", Encoding.UTF8.GetString(await server.DownloadAsync(user, fileId)));
            Assert.Equal(5, (await server.WebCoreAsync("WebClient", "RenameFile", user, ("fileId", fileId.ToString()), ("newName", "renamed.txt"))).GetProperty("nResult").GetInt32());

            Assert.Equal(0, await SetAsync(admin, folderId, 1, userId, 3, Read, ""));

            Assert.False(await ListsAsync(user, 1, folderId));
            Assert.Equal(5, await DownloadCheckAsync(user, fileId));
        }

        [Fact]
        public async Task GrantRemovedRecursivelyLeavesTheSubFoldersToo()
        {
            string admin = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);
            (int folderId, int _) = await FolderWithFileAsync(admin);
            int subFolderId = (await server.WebCoreAsync("WebClient", "CreateFolder", admin, ("parentFolderId", folderId.ToString()), ("name", "sub"))).GetProperty("folder").GetProperty("id").GetInt32();
            int fileId = (await server.UploadAsync(admin, subFolderId, "below.txt", Encoding.UTF8.GetBytes("below"))).GetProperty("files")[0].GetProperty("fileId").GetInt32();
            (string user, int userId) = await CreateUserAsync(null);
            Assert.Equal(0, await SetAsync(admin, subFolderId, 1, userId, 1, Read, ""));
            Assert.True(await ListsAsync(user, subFolderId, fileId));

            await server.WebCoreAsync("WebClient", "SetPermission", admin, ("folderId", folderId.ToString()), ("permTemplate", "0"), ("permission", $"1,{userId},3,{Read},0,0,,,,0,0,0\n"), ("recursive", "1"));

            Assert.False(await ListsAsync(user, subFolderId, fileId));
        }

        [Fact]
        public async Task FileGrantReachesThatFileOnlyUntilRemoved()
        {
            string admin = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);
            (int folderId, int fileId) = await FolderWithFileAsync(admin);
            int otherId = (await server.UploadAsync(admin, folderId, "other.txt", Encoding.UTF8.GetBytes("other"))).GetProperty("files")[0].GetProperty("fileId").GetInt32();
            (string user, int userId) = await CreateUserAsync(null);
            async Task<int> setFile(int action) => (await server.WebCoreAsync("WebClient", "SetFilePermission", admin, ("fileId", fileId.ToString()), ("permTemplate", "0"), ("permission", $"1,{userId},{action},{Read},,,0,0,0\n"))).GetProperty("result").GetInt32();
            async Task<int> userPerm(int id) => (await server.WebCoreAsync("RptUserPermManager", "GetSelectUserFilePermission", admin, ("fileId", id.ToString()), ("userId", userId.ToString()))).GetProperty("filePerm").GetInt32();

            Assert.Equal(0, await setFile(1));

            Assert.Equal("inside", Encoding.UTF8.GetString(await server.DownloadAsync(user, fileId)));
            Assert.Equal(5, await DownloadCheckAsync(user, otherId));
            Assert.Equal((Read, 0), (await userPerm(fileId), await userPerm(otherId)));
            JsonElement entry = Assert.Single((await server.WebCoreAsync("RptUserPermManager", "GetAllFilePermission", admin, ("fileId", fileId.ToString()))).GetProperty("filepermissions").EnumerateArray());
            Assert.Equal((userId, Read), (entry.GetProperty("memberId").GetInt32(), entry.GetProperty("perm").GetInt32()));

            Assert.Equal(0, await setFile(3));
            Assert.Equal(5, await DownloadCheckAsync(user, fileId));
        }

        [Fact]
        public async Task DepartmentAndPositionGrantsReachTheirUsersInTheFoldersBelow()
        {
            string admin = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);
            (int folderId, _) = await FolderWithFileAsync(admin);
            int subId = (await server.WebCoreAsync("WebClient", "CreateFolder", admin, ("parentFolderId", folderId.ToString()), ("name", "sub"))).GetProperty("folder").GetProperty("id").GetInt32();
            int fileId = (await server.UploadAsync(admin, subId, "below.txt", Encoding.UTF8.GetBytes("below"))).GetProperty("files")[0].GetProperty("fileId").GetInt32();
            string org = Guid.NewGuid().ToString("N");
            await server.ExecuteAsync($"INSERT INTO DepartmentModel (ID, Code, Name, CreatorId, CreateTime) VALUES ('{org}', '{org}', 'f1dept', 'system', NOW())");
            await server.ExecuteAsync($"INSERT INTO PositionModel (ID, Code, Name, CreatorId, CreateTime) VALUES ('{org}', '{org}', 'f1position', 'system', NOW())");
            int department = Convert.ToInt32(await server.ExecuteScalarAsync($"SELECT IdentityId FROM DepartmentModel WHERE ID = '{org}'"));
            int position = Convert.ToInt32(await server.ExecuteScalarAsync($"SELECT IdentityId FROM PositionModel WHERE ID = '{org}'"));
            (string inDepartment, int inDepartmentId) = await CreateUserAsync(null, $"MainDepartmentId = '{org}'");
            (string inPosition, _) = await CreateUserAsync(null, $"MainPositionId = '{org}'");

            Assert.Equal(0, await SetAsync(admin, folderId, 2, department, 1, Read, ""));
            Assert.True(await ListsAsync(inDepartment, subId, fileId));
            Assert.Equal("below", Encoding.UTF8.GetString(await server.DownloadAsync(inDepartment, fileId)));
            Assert.False(await ListsAsync(inPosition, 1, folderId));
            Assert.Equal(Read, (await server.WebCoreAsync("RptUserPermManager", "GetSelectUserFolderPermission", admin, ("folderId", subId.ToString()), ("userId", inDepartmentId.ToString()))).GetProperty("perm").GetInt32());

            Assert.Equal(0, await SetAsync(admin, folderId, 4, position, 1, Read, ""));
            Assert.True(await ListsAsync(inPosition, subId, fileId));
            JsonElement entries = (await server.WebCoreAsync("RptUserPermManager", "GetAllFolderPermission", admin, ("folderId", folderId.ToString()))).GetProperty("permissions");
            Assert.Equal(new[] { (2, department), (4, position) }, entries.EnumerateArray().Select(e => (e.GetProperty("memberType").GetInt32(), e.GetProperty("memberId").GetInt32())).OrderBy(e => e));
        }

        [Fact]
        public async Task RenameAndDeleteAreRefusedWithoutTheirRightsButNotToTheAdministrator()
        {
            string admin = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);
            (int folderId, int fileId) = await FolderWithFileAsync(admin);
            (string user, int userId) = await CreateUserAsync(null);
            await SetAsync(admin, folderId, 1, userId, 1, Read, "");
            async Task<int> renameFolder(string token) => (await server.WebCoreAsync("WebClient", "RenameFolder", token, ("folderId", folderId.ToString()), ("newName", "F1 " + Guid.NewGuid().ToString("N")))).GetProperty("result").GetInt32();
            async Task<int> deleteFolder(string token) => (await server.WebCoreAsync("WebClient", "DeleteFolderFiles", token, ("folders", folderId.ToString()))).GetProperty("result").GetInt32();

            Assert.Equal(5, await renameFolder(user));
            Assert.False((await server.WebCoreAsync("WebClient", "DeleteFileById", user, ("fileid", fileId.ToString()), ("intorecycle", "1"))).TryGetProperty("result", out _));
            Assert.Equal(5, await deleteFolder(user));
            Assert.True(await ListsAsync(user, folderId, fileId));

            await SetAsync(admin, folderId, 1, userId, 2, Read | 512 | 2048, "");
            Assert.Equal(0, await renameFolder(user));
            Assert.Equal(0, (await server.WebCoreAsync("WebClient", "DeleteFileById", user, ("fileid", fileId.ToString()), ("intorecycle", "1"))).GetProperty("result").GetInt32());
            await SetAsync(admin, folderId, 1, userId, 2, Read | 512, "");
            Assert.Equal(5, await deleteFolder(user));
            Assert.Equal(0, await renameFolder(admin));
            Assert.Equal(0, await deleteFolder(admin));
        }

        [Fact]
        public async Task GroupGrantsReachMembersWithinTheirTimeAndOnlyFullHoldersSetThem()
        {
            string admin = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);
            (int folderId, int fileId) = await FolderWithFileAsync(admin);
            string groupId = Guid.NewGuid().ToString("N");
            await server.ExecuteAsync($"INSERT INTO GroupModel (ID, Code, Name, GroupType, CreatorId, CreateTime) VALUES ('{groupId}', '{groupId}', 'f1group', 0, 'system', NOW())");
            int group = Convert.ToInt32(await server.ExecuteScalarAsync($"SELECT IdentityId FROM GroupModel WHERE ID = '{groupId}'"));
            (string member, int memberId) = await CreateUserAsync(groupId);
            (string other, int otherId) = await CreateUserAsync(null);

            Assert.Equal(0, await SetAsync(admin, folderId, 8, group, 1, Read, ""));
            Assert.Equal(0, await SetAsync(admin, folderId, 1, otherId, 1, Read, DateTime.Today.AddDays(-1).ToString("yyyy-MM-dd")));

            Assert.True(await ListsAsync(member, folderId, fileId));
            Assert.False(await ListsAsync(other, 1, folderId));
            Assert.Equal(5, await SetAsync(member, folderId, 1, memberId, 1, -1, ""));
        }

        [Fact]
        public async Task FolderAboveTheUsersSecurityLevelIsRefusedDespiteItsGrant()
        {
            string admin = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);
            (int folderId, int fileId) = await FolderWithFileAsync(admin);
            (string user, int userId) = await CreateUserAsync(null);
            await SetAsync(admin, folderId, 1, userId, 1, Read, "");
            JsonElement created = await server.WebCoreAsync("DocPermissionManager", "CreateSecCate", admin, ("cateName", "F2 " + Guid.NewGuid().ToString("N")));
            string cateId = created.GetProperty("cateId").GetInt32().ToString();
            Assert.Equal(0, (await server.WebCoreAsync("DocPermissionManager", "SetSecMembersOfCate", admin, ("cateId", cateId), ("secMemberList", $"1,{userId},1"))).GetProperty("result").GetInt32());

            Assert.Equal(0, await SecEntryAsync(admin, cateId, folderId, 1));
            Assert.True(await ListsAsync(user, folderId, fileId));

            Assert.Equal(0, await SecEntryAsync(admin, cateId, folderId, 2));
            JsonElement entry = await server.WebCoreAsync("DocPermissionManager", "GetSecEntry", admin, ("entryType", "1"), ("entryId", folderId.ToString()));
            Assert.Equal(2, entry.GetProperty("secEntry").GetProperty("EntryLevel").GetInt32());
            Assert.False(await ListsAsync(user, 1, folderId));
            Assert.Equal(5, await DownloadCheckAsync(user, fileId));
            Assert.Equal(5, await SecEntryAsync(user, cateId, folderId, 0));
            Assert.Equal(2, (await server.WebCoreAsync("DocPermissionManager", "CreateSecCate", admin, ("cateName", " "))).GetProperty("result").GetInt32());
        }

        [Fact]
        public async Task SecurityCategoriesAreRenamedGivenLevelsAndDeletedWithTheirLevels()
        {
            string admin = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);
            (string user, _) = await CreateUserAsync(null);
            (int folderId, _) = await FolderWithFileAsync(admin);
            string cateId = (await server.WebCoreAsync("DocPermissionManager", "CreateSecCate", admin, ("cateName", "F2 " + Guid.NewGuid().ToString("N")))).GetProperty("cateId").GetInt32().ToString();
            string name = "F2 " + Guid.NewGuid().ToString("N");
            async Task<bool> listed(string cateName) => (await server.WebCoreAsync("DocPermissionManager", "GetSecCateList", admin)).GetProperty("secCateList").EnumerateArray().Any(c => c.GetProperty("CateName").GetString() == cateName);

            Assert.Equal(5, (await server.WebCoreAsync("DocPermissionManager", "ChangeSecCate", user, ("cateId", cateId), ("cateName", name))).GetProperty("result").GetInt32());
            Assert.Equal(0, (await server.WebCoreAsync("DocPermissionManager", "ChangeSecCate", admin, ("cateId", cateId), ("cateName", name))).GetProperty("result").GetInt32());
            Assert.True(await listed(name));

            await server.WebCoreAsync("DocPermissionManager", "SetSecPermsOfCate", admin, ("cateId", cateId), ("permListSet", "2,-1,-1,-1,-1,7;1,41,41,41,41;"));
            JsonElement levels = (await server.WebCoreAsync("DocPermissionManager", "GetSecPermListOfCate", user, ("cateId", cateId))).GetProperty("secPermList");
            Assert.Equal(new[] { (1, 41, 0), (2, -1, 7) }, levels.EnumerateArray().Select(l => (l.GetProperty("PermLevel").GetInt32(), l.GetProperty("PermFolder").GetInt32(), l.GetProperty("PermCateId").GetInt32())));

            await SecEntryAsync(admin, cateId, folderId, 1);
            Assert.Equal(0, (await server.WebCoreAsync("DocPermissionManager", "DeleteSecCate", admin, ("cateId", cateId))).GetProperty("result").GetInt32());
            Assert.False(await listed(name));
            Assert.Equal(JsonValueKind.Null, (await server.WebCoreAsync("DocPermissionManager", "GetSecEntry", admin, ("entryType", "1"), ("entryId", folderId.ToString()))).GetProperty("secEntry").ValueKind);
        }

        [Fact]
        public async Task PermissionSetsAreNamedOncePerTypeAndKeptWhileInUse()
        {
            string admin = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);
            string name = "Reader " + Guid.NewGuid().ToString("N");
            (string Name, string Value)[] fields = { ("entryType", "1"), ("perm", Read.ToString()), ("permFolders", "0"), ("permFiles", "0"), ("permFileVers", "0"), ("permFileAttachs", "0"), ("languageCode", "en"), ("permName", name), ("permSummary", "undefined"), ("strCategory", "") };
            JsonElement created = await server.WebCoreAsync("DocPermissionManager", "CreatePermCategory", admin, fields);
            int cateId = created.GetProperty("cateId").GetInt32();
            JsonElement again = await server.WebCoreAsync("DocPermissionManager", "CreatePermCategory", admin, fields);
            Assert.Equal((806, name), (again.GetProperty("result").GetInt32(), again.GetProperty("repeatName").GetString()));

            JsonElement list = await server.WebCoreAsync("DocPermissionManager", "GetPermCategoryList", admin, ("language", "en"));
            Assert.Contains(list.GetProperty("folderPermCategories").EnumerateArray(), c => c.GetProperty("Name").GetString() == name && c.GetProperty("CateId").GetInt32() == cateId);

            (int folderId, _) = await FolderWithFileAsync(admin);
            (_, int userId) = await CreateUserAsync(null);
            string line = $"1,{userId},1,{Read},0,0,,,,0,{cateId},0\n";
            await server.WebCoreAsync("WebClient", "SetPermission", admin, ("folderId", folderId.ToString()), ("permTemplate", "0"), ("permission", line));
            Assert.Equal(3802, (await server.WebCoreAsync("DocPermissionManager", "DeletePermCategory", admin, ("cateId", cateId.ToString()), ("languageCode", "en"))).GetProperty("result").GetInt32());

            string renamed = "Reader " + Guid.NewGuid().ToString("N");
            JsonElement instance = created.GetProperty("instanceId");
            await server.WebCoreAsync("DocPermissionManager", "ChangePermCategory", admin, fields.Where(f => f.Name != "permName" && f.Name != "permSummary")
                .Concat(new[] { ("instanceId", instance.GetInt32().ToString()), ("cateId", cateId.ToString()), ("permName", renamed), ("permSummary", "may read") }).ToArray());
            JsonElement named = await server.WebCoreAsync("DocPermissionManager", "GetPermissionCateNameAndSummary", admin, ("cateId", cateId.ToString()), ("language", "en"));
            Assert.Equal((renamed, "may read"), (named.GetProperty("permCateName").GetString(), named.GetProperty("permCateSummary").GetString()));
            JsonElement languages = (await server.WebCoreAsync("DocPermissionManager", "GetPermissionCateInfoById", admin, ("cateId", cateId.ToString()), ("instanceId", instance.GetInt32().ToString()))).GetProperty("cateList");
            Assert.Equal(new[] { "en", null, null, null }, languages.EnumerateArray().Select(l => l.GetProperty("language").GetString()));
            Assert.Equal(renamed, languages[0].GetProperty("permCateName").GetString());
        }

        [Fact]
        public async Task PermissionSetOpenedForEditingHoldsItsSummary()
        {
            string admin = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);
            JsonElement created = await server.WebCoreAsync("DocPermissionManager", "CreatePermCategory", admin, ("entryType", "1"), ("perm", Read.ToString()), ("permFolders", "0"), ("permFiles", "0"),
                ("permFileVers", "0"), ("permFileAttachs", "0"), ("languageCode", "en"), ("permName", "Reader " + Guid.NewGuid().ToString("N")), ("permSummary", "may read"), ("strCategory", ""));

            JsonElement languages = (await server.WebCoreAsync("DocPermissionManager", "GetPermissionCateInfoById", admin, ("cateId", created.GetProperty("cateId").GetInt32().ToString()),
                ("instanceId", created.GetProperty("instanceId").GetInt32().ToString()))).GetProperty("cateList");

            Assert.Equal("may read", languages[0].GetProperty("permCateSummary").GetString());
        }

        [Fact]
        public async Task FolderPermissionReportListsTheGrantBelowTheFolderAsItsSet()
        {
            string admin = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);
            (int parentId, _, int cateId) = await GrantBelowAsync(admin);

            JsonElement report = await server.WebCoreAsync("RptFolderPerm", "GetCurFolderPermission", admin, ("folderId", parentId.ToString()), ("recursiveId", "1"), ("premCateId", cateId.ToString()));

            JsonElement row = Assert.Single(report.GetProperty("resultModel").EnumerateArray());
            Assert.Equal(("..\\F3 child", "f1user", cateId, "2030-06-30"), (row.GetProperty("DirPath").GetString(), row.GetProperty("UserName").GetString(), row.GetProperty("PermisionId").GetInt32(), row.GetProperty("ExpiredTime").GetString()));
            Assert.Equal(1, (await server.WebCoreAsync("RptFolderPerm", "GetCurFolderPermissionWithDetail", admin, ("folderId", "999999"))).GetProperty("nresult").GetInt32());

            (string Name, string Value)[] folder = { ("folderId", parentId.ToString()), ("recursiveId", "1") };
            string holders(JsonElement matrix) => matrix.GetProperty("FolderPagerModelList").EnumerateArray().Single(f => f.GetProperty("FolderPath").GetString().EndsWith("F3 child"))
                .GetProperty("FolderPagerModelList").EnumerateArray().Single(c => c.GetProperty("PerimCateId").GetInt32() == cateId).GetProperty("personNames").GetString();
            Assert.Equal("1|f1user", holders(await server.WebCoreAsync("RptFolderPerm", "GetCurFolderPermissionWithDetail", admin, folder)));
            Assert.Equal("f1user", holders(await server.WebCoreAsync("RptFolderPerm", "GetCurFolderPermissionWithDetailExcel", admin, folder)));
        }

        [Fact]
        public async Task FolderPermissionReportIsSortedAsAskedAndAnswersAFolderWithoutParentOrWithoutRecord()
        {
            string admin = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);
            (int parentId, int userId, int cateId) = await GrantBelowAsync(admin);
            JsonElement second = await server.WebCoreAsync("WebClient", "CreateFolder", admin, ("parentFolderId", parentId.ToString()), ("name", "F4 child"));
            await SetAsync(admin, second.GetProperty("folder").GetProperty("id").GetInt32(), 1, userId, 1, Read, "");
            async Task<string[]> paths(string desc) => (await server.WebCoreAsync("RptFolderPerm", "GetCurFolderPermission", admin, ("folderId", parentId.ToString()), ("recursiveId", "1"),
                ("premCateId", "0"), ("sortField", "dirPath"), ("sortDesc", desc), ("pageNum", "1"), ("pageSize", "10"))).GetProperty("resultModel").EnumerateArray().Select(r => r.GetProperty("DirPath").GetString()).ToArray();

            Assert.Equal(new[] { "..\\F4 child", "..\\F3 child" }, await paths("true"));
            Assert.Equal(new[] { "..\\F3 child", "..\\F4 child" }, await paths("false"));
            JsonElement unknown = await server.WebCoreAsync("RptFolderPerm", "GetCurFolderPermission", admin, ("folderId", "999999"), ("recursiveId", "1"), ("premCateId", "0"));
            Assert.Equal((1, false), (unknown.GetProperty("result").GetInt32(), unknown.TryGetProperty("Exception", out _)));
            foreach (string topId in new[] { "6", "1" })
            {
                JsonElement top = await server.WebCoreAsync("RptFolderPerm", "GetCurFolderPermissionWithDetail", admin, ("folderId", topId), ("recursiveId", "1"));
                Assert.Equal(0, top.GetProperty("nresult").GetInt32());
            }
        }

        [Fact]
        public async Task ReportServiceListsTheGrantByFolderAndBySet()
        {
            string admin = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);
            (int parentId, _, int cateId) = await GrantBelowAsync(admin);

            JsonElement rows = await ReportAsync(admin, "RptFolderPerm", "GetCurFolderPermissionNew", ("folderId", parentId.ToString()), ("recursiveId", "1"), ("premCateId", cateId.ToString()));
            JsonElement folders = await ReportAsync(admin, "RptFolderPerm", "GetCurFolderPermissionWithDetailNew", ("folderId", parentId.ToString()), ("recursiveId", "1"));

            JsonElement row = Assert.Single(rows.EnumerateArray());
            Assert.EndsWith("\\F3 child", row.GetProperty("DirPath").GetString());
            Assert.Equal(("f1user", "2030-06-30"), (row.GetProperty("UserName").GetString(), row.GetProperty("ExpiredTime").GetString()));
            JsonElement child = folders.EnumerateArray().Single(f => f.GetProperty("FolderPath").GetString().EndsWith("\\F3 child"));
            Assert.Equal("f1user", child.GetProperty("FolderPagerModelList").EnumerateArray().Single(c => c.GetProperty("PerimCateId").GetInt32() == cateId).GetProperty("personNames").GetString());
            Assert.Equal(JsonValueKind.Null, (await server.WebCoreAsync("RptFolderPerm", "GetCurFolderPermissionNew", admin, ("folderId", "999999"), ("recursiveId", "1"), ("premCateId", "0"))).GetProperty("result").ValueKind);
        }

        [Fact]
        public async Task UserPermissionReportIsListedWithItsProgressUntilDeleted()
        {
            string admin = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);
            (int parentId, int userId, _) = await GrantBelowAsync(admin);

            JsonElement rows = await ReportAsync(admin, "RptUserPermManager", "GetCurFolderPermission", ("folderId", parentId.ToString()), ("deptId", "0"), ("premCateId", "0"), ("recursiveId", "1"), ("userIdArray", userId.ToString()));
            JsonElement row = Assert.Single(rows.EnumerateArray());
            Assert.Equal(("f1user", "2030-06-30"), (row.GetProperty("UserName").GetString(), row.GetProperty("ExpiredTime").GetString()));

            (string Name, string Value)[] query = { ("reportType", "3"), ("status", "0"), ("operationId", "0"), ("pageSize", "1"), ("pageNum", "1") };
            JsonElement report = (await server.WebCoreAsync("RptUserPermManager", "GetReportList", admin, query)).GetProperty("data")[0];
            string progress = (await server.WebCoreAsync("RptUserPermManager", "GetReportProgress", admin, ("taskId", report.GetProperty("taskId").GetString()))).GetProperty("result").GetString();
            Assert.Equal(rows.GetRawText(), JsonDocument.Parse(progress).RootElement.GetProperty("data").GetString());

            await server.WebCoreAsync("RptUserPermManager", "DeleteReport", admin, ("reportId", report.GetProperty("reportId").GetInt32().ToString()));
            JsonElement after = await server.WebCoreAsync("RptUserPermManager", "GetReportList", admin, query);
            Assert.DoesNotContain(after.GetProperty("data").EnumerateArray(), r => r.GetProperty("reportId").GetInt32() == report.GetProperty("reportId").GetInt32());
        }

        [Fact]
        public async Task OfflineSwitchAndCreateRightOfAFolderAreRead()
        {
            string admin = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);
            (int folderId, _) = await FolderWithFileAsync(admin);
            (string user, int userId) = await CreateUserAsync(null);
            async Task<bool> offline() => (await server.WebCoreAsync("WebClient", "GetFolderOfflinePermission", admin, ("folderId", folderId.ToString()))).GetProperty("folderOfflinePerm").GetBoolean();
            async Task<bool> mayCreate() => (await server.WebCoreAsync("FolderOperationManager", "HaveCreateFolderPerm", user, ("folderId", folderId.ToString()))).GetProperty("havePerm").GetBoolean();

            await server.WebCoreAsync("WebClient", "SetOfflinePermission", admin, ("folderId", folderId.ToString()), ("offlinePerm", "true"));
            Assert.True(await offline());
            await server.WebCoreAsync("WebClient", "SetOfflinePermission", admin, ("folderId", folderId.ToString()), ("offlinePerm", "false"));
            Assert.False(await offline());
            Assert.Equal(1, (await server.WebCoreAsync("WebClient", "SetOfflinePermission", admin, ("folderId", "999999"), ("offlinePerm", "true"))).GetProperty("result").GetInt32());

            await SetAsync(admin, folderId, 1, userId, 1, Read, "");
            Assert.False(await mayCreate());
            await SetAsync(admin, folderId, 1, userId, 1, Read | 0x40, "");
            Assert.True(await mayCreate());
        }

        [Fact]
        public async Task TreeListsOnlyTheFoldersTheUserMayReadWithHisPermission()
        {
            string admin = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);
            (int folderId, _) = await FolderWithFileAsync(admin);
            (string user, int userId) = await CreateUserAsync(null);
            async Task<int?> inTree(string token)
            {
                var form = new Dictionary<string, string> { { "token", token }, { "fId", "1" }, { "loadType", "2" }, { "folderType", "2" } };
                JsonElement tree = JsonDocument.Parse(await (await server.Client.PostAsync("/WebCore/LoadChildren", new FormUrlEncodedContent(form))).Content.ReadAsStringAsync()).RootElement;
                return tree.GetProperty("folders").EnumerateArray().Where(f => f.GetProperty("Id").GetInt32() == folderId).Select(f => (int?)f.GetProperty("Permission").GetInt32()).FirstOrDefault();
            }

            Assert.Null(await inTree(user));

            await SetAsync(admin, folderId, 1, userId, 1, Read, "");
            Assert.Equal(Read, await inTree(user));
            Assert.Equal(-1, await inTree(admin));
        }

        [Fact]
        public async Task FolderIsCreatedOrMovedOnlyWithTheCreateRightOnTheTargetAndTheDeleteRightOnTheFolder()
        {
            string admin = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);
            (int folderId, _) = await FolderWithFileAsync(admin);
            int subId = (await server.WebCoreAsync("WebClient", "CreateFolder", admin, ("parentFolderId", folderId.ToString()), ("name", "sub"))).GetProperty("folder").GetProperty("id").GetInt32();
            (string user, int userId) = await CreateUserAsync(null);
            int personal = await PersonalFolderAsync(user);
            await SetAsync(admin, folderId, 1, userId, 1, Read, "");
            Task<JsonElement> create() => server.WebCoreAsync("WebClient", "CreateFolder", user, ("parentFolderId", folderId.ToString()), ("name", "D2 " + Guid.NewGuid().ToString("N")));
            async Task<int> move(int id, int targetId) => (await server.WebCoreAsync("WebClient", "MoveFolderFiles", user, ("folders", id.ToString()), ("destFolderId", targetId.ToString()))).GetProperty("result").GetInt32();

            Assert.Equal(5, (await create()).GetProperty("result").GetInt32());
            Assert.Equal(5, await move(subId, personal));

            await SetAsync(admin, folderId, 1, userId, 2, Read | 0x40 | 2048, "");
            int mine = (await create()).GetProperty("folder").GetProperty("id").GetInt32();
            Assert.Equal(5, await move(mine, 1));
            Assert.Equal(0, await move(subId, personal));
            Assert.True(await ListsAsync(admin, personal, subId));
        }

        [Fact]
        public async Task FileIsReadByIdListedAndCopiedOnlyWithItsRights()
        {
            string admin = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);
            (int folderId, int fileId) = await FolderWithFileAsync(admin);
            (string user, int userId) = await CreateUserAsync(null);
            int personal = await PersonalFolderAsync(user);
            async Task<(int, int, int, int)> reads()
            {
                JsonElement byId = await server.WebCoreAsync("WebClient", "GetFileById", user, ("fileId", fileId.ToString()));
                JsonElement vdrive = JsonDocument.Parse((await server.VDriveAsync("FileManager", "GetFileById", user, ("fileId", fileId.ToString()))).GetProperty("Result").GetString()).RootElement;
                var form = new Dictionary<string, string> { { "token", user }, { "folderId", folderId.ToString() }, { "pageSize", "10" }, { "pageNum", "1" } };
                JsonElement page = JsonDocument.Parse(await (await server.Client.PostAsync("/Api/FileRead/GetChildFileListPageByFolderId", new FormUrlEncodedContent(form))).Content.ReadAsStringAsync()).RootElement;
                JsonElement copy = await server.WebCoreAsync("WebClient", "CopyFolderFiles", user, ("files", fileId.ToString()), ("destFolderId", personal.ToString()));
                return (byId.GetProperty("result").GetInt32(), vdrive.GetProperty("ResultCode").GetInt32(), page.GetProperty("Total").GetInt32(), copy.GetProperty("result").GetInt32());
            }

            Assert.Equal((5, 5, 0, 5), await reads());

            await SetAsync(admin, folderId, 1, userId, 1, Read, "");
            Assert.Equal((0, 0, 1, 0), await reads());
            (int othersFolder, _) = await FolderWithFileAsync(admin);
            Assert.Equal(5, (await server.WebCoreAsync("WebClient", "CopyFolderFiles", user, ("files", fileId.ToString()), ("destFolderId", othersFolder.ToString()))).GetProperty("result").GetInt32());
        }

        private async Task<int> PersonalFolderAsync(string token)
        {
            return (await server.WebCoreAsync("WebClient", "LoadPersonChildren", token, ("fId", "2"), ("pageNum", "1"))).GetProperty("thisFolder").GetProperty("id").GetInt32();
        }

        [Fact]
        public async Task PermissionTypesAreSetInTheirOrderAndResetByAnAdministratorOnly()
        {
            string admin = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);
            (string user, _) = await CreateUserAsync(null);

            await server.WebCoreAsync("WebClient", "SetDocPermissionType", admin, ("permTypesStr", "1,41,2\n2,1,1"));
            JsonElement types = (await server.WebCoreAsync("WebClient", "GetPermissionTypeInfo", admin)).GetProperty("permissionTypes");
            Assert.Equal(new[] { (2, 1), (1, 41) }, types.EnumerateArray().Select(t => (t.GetProperty("Level").GetInt32(), t.GetProperty("Index").GetInt32())));

            Assert.Equal(5, (await server.WebCoreAsync("WebClient", "ResetPermissionTypeInfoList", user)).GetProperty("result").GetInt32());
            Assert.Empty((await server.WebCoreAsync("WebClient", "ResetPermissionTypeInfoList", admin)).GetProperty("defaultPermission").EnumerateArray());
        }

        /// <summary>
        /// A new permission set, a folder, and a new user granted the set until 2030-06-30 on its subfolder "F3 child".
        /// </summary>
        private async Task<(int, int, int)> GrantBelowAsync(string admin)
        {
            JsonElement category = await server.WebCoreAsync("DocPermissionManager", "CreatePermCategory", admin, ("entryType", "1"), ("perm", Read.ToString()), ("permFolders", "0"), ("permFiles", "0"),
                ("permFileVers", "0"), ("permFileAttachs", "0"), ("languageCode", "zh-cn"), ("permName", "F3 " + Guid.NewGuid().ToString("N")), ("permSummary", "undefined"), ("strCategory", ""));
            int cateId = category.GetProperty("cateId").GetInt32();
            (int parentId, _) = await FolderWithFileAsync(admin);
            JsonElement child = await server.WebCoreAsync("WebClient", "CreateFolder", admin, ("parentFolderId", parentId.ToString()), ("name", "F3 child"));
            (_, int userId) = await CreateUserAsync(null);
            string line = $"1,{userId},1,{Read},0,0,,,2030-06-30,0,{cateId},0\n";
            await server.WebCoreAsync("WebClient", "SetPermission", admin, ("folderId", child.GetProperty("folder").GetProperty("id").GetInt32().ToString()), ("permTemplate", "0"), ("permission", line));
            return (parentId, userId, cateId);
        }

        /// <summary>
        /// The rows of a report that the report service builds, which the handler answers as JSON text.
        /// </summary>
        private async Task<JsonElement> ReportAsync(string token, string module, string fun, params (string Name, string Value)[] fields)
        {
            return JsonDocument.Parse((await server.WebCoreAsync(module, fun, token, fields)).GetProperty("result").GetString()).RootElement;
        }

        [Fact]
        public async Task ConditionalPermissionsAreReadWithMemberNamesAndGoWhenTurnedOff()
        {
            string admin = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);
            (int folderId, _) = await FolderWithFileAsync(admin);
            (string user, int userId) = await CreateUserAsync(null);
            string folder = folderId.ToString();
            string members = $"<Members><Member><MemberId>{userId}</MemberId><MemberType>1</MemberType></Member></Members>";

            Assert.Equal(0, (await server.WebCoreAsync("FolderSecurityManager", "SetFolderQySecurityStrategy", admin, ("folderId", folder), ("enabled", "true"))).GetProperty("result").GetInt32());
            Assert.Equal(0, (await server.WebCoreAsync("FolderSecurityManager", "SetQyCondition", admin, ("folderId", folder), ("ConditionName", "hours"), ("member", members), ("permission", Read.ToString()))).GetProperty("result").GetInt32());
            Assert.Equal(5, (await server.WebCoreAsync("FolderSecurityManager", "SetFolderQySecurityStrategy", user, ("folderId", folder), ("enabled", "false"))).GetProperty("result").GetInt32());

            Assert.True((await server.WebCoreAsync("FolderSecurityManager", "GetFolderQySecurityStrategy", user, ("folderId", folder))).GetProperty("strategy").GetProperty("Enabled").GetBoolean());
            JsonElement condition = Assert.Single((await server.WebCoreAsync("FolderSecurityManager", "GetQyCondition", user, ("folderId", folder))).GetProperty("conditionList").EnumerateArray());
            Assert.Contains("<MemberName>f1user</MemberName>", condition.GetProperty("Member").GetString());

            Assert.Equal(0, (await server.WebCoreAsync("FolderSecurityManager", "SetQyCondition", admin, ("folderId", folder), ("ConditionName", "days"), ("member", members), ("permission", "1"))).GetProperty("result").GetInt32());
            JsonElement days = (await server.WebCoreAsync("FolderSecurityManager", "GetQyCondition", admin, ("folderId", folder))).GetProperty("conditionList").EnumerateArray().Single(c => c.GetProperty("ConditionName").GetString() == "days");
            await server.WebCoreAsync("FolderSecurityManager", "DeleteQyCondition", admin, ("conditionId", days.GetProperty("ConditionId").GetInt32().ToString()));
            Assert.Equal(new[] { "hours" }, (await server.WebCoreAsync("FolderSecurityManager", "GetQyCondition", admin, ("folderId", folder))).GetProperty("conditionList").EnumerateArray().Select(c => c.GetProperty("ConditionName").GetString()));

            await server.WebCoreAsync("FolderSecurityManager", "SetFolderQySecurityStrategy", admin, ("folderId", folder), ("enabled", "false"));
            Assert.Empty((await server.WebCoreAsync("FolderSecurityManager", "GetQyCondition", admin, ("folderId", folder))).GetProperty("conditionList").EnumerateArray());
        }

        private async Task<int> SecEntryAsync(string token, string cateId, int folderId, int level)
        {
            return (await server.WebCoreAsync("DocPermissionManager", "SetSecEntry", token, ("entryType", "1"), ("entryId", folderId.ToString()), ("cateId", cateId), ("entryLevel", level.ToString()))).GetProperty("result").GetInt32();
        }

        private async Task<(int, int)> FolderWithFileAsync(string admin)
        {
            JsonElement created = await server.WebCoreAsync("WebClient", "CreateFolder", admin, ("parentFolderId", "1"), ("name", "F1 " + Guid.NewGuid().ToString("N")));
            int folderId = created.GetProperty("folder").GetProperty("id").GetInt32();
            JsonElement uploaded = await server.UploadAsync(admin, folderId, "inside.txt", Encoding.UTF8.GetBytes("inside"));
            return (folderId, uploaded.GetProperty("files")[0].GetProperty("fileId").GetInt32());
        }

        /// <summary>
        /// Writes a user with the password "Pass@1234" (in the group, if any; with the columns set, if any); signs it in
        /// and answers its number.
        /// </summary>
        private async Task<(string, int)> CreateUserAsync(string groupId, string columns = null)
        {
            string userId = Guid.NewGuid().ToString("N");
            await server.ExecuteAsync("INSERT INTO UserModel (ID, Account, Name, Password, Status, Role, Gender, PasswordWrongCount, EnablePersonFolder, MaxFolderSzie, PasswordLastChangeTime, CreateTime) "
                + $"VALUES ('{userId}', '{userId}', 'f1user', UPPER(MD5('Pass@1234')), 0, 0, 0, 0, 0, 0, NOW(), NOW())");
            if (groupId != null)
            {
                await server.ExecuteAsync($"INSERT INTO GroupMemberModel (GroupId, UserId) VALUES ('{groupId}', '{userId}')");
            }
            if (columns != null)
            {
                await server.ExecuteAsync($"UPDATE UserModel SET {columns} WHERE ID = '{userId}'");
            }
            int identityId = Convert.ToInt32(await server.ExecuteScalarAsync($"SELECT IdentityId FROM UserModel WHERE ID = '{userId}'"));
            return (await server.SignInAsync(userId, "Pass@1234"), identityId);
        }

        /// <summary>
        /// One line of the folder permission form: action 1 adds, 3 removes; an expiry date, if any.
        /// </summary>
        private async Task<int> SetAsync(string token, int folderId, int memberType, int memberId, int action, int permission, string expiry)
        {
            string line = $"{memberType},{memberId},{action},{permission},0,0,,,{expiry},0,0,0\n";
            return (await server.WebCoreAsync("WebClient", "SetPermission", token, ("folderId", folderId.ToString()), ("permTemplate", "0"), ("permission", line))).GetProperty("result").GetInt32();
        }

        private async Task<bool> ListsAsync(string token, int folderId, int childId)
        {
            JsonElement list = (await server.WebCoreAsync("WebClient", "GetFolderChildren", token, ("fid", folderId.ToString()))).GetProperty("docListInfo");
            return list.GetProperty("FoldersInfo").EnumerateArray().Concat(list.GetProperty("FilesInfo").EnumerateArray()).Any(c => c.GetProperty("id").GetInt32() == childId);
        }

        private async Task<int> DownloadCheckAsync(string token, int fileId)
        {
            HttpResponseMessage check = await server.Client.PostAsync($"/DownLoad/DownLoadCheck?token={token}", new FormUrlEncodedContent(new Dictionary<string, string> { { "fileIds", fileId.ToString() } }));
            return JsonDocument.Parse(await check.Content.ReadAsStringAsync()).RootElement.GetProperty("nResult").GetInt32();
        }
    }
}
