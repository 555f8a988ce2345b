using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text.Json;
using System.Threading.Tasks;
using MySqlConnector;
using Xunit;

namespace MelvoZa.Tests
{
    /// <summary>
    /// Departments, users, positions, groups and signed-in users through the OrgnizationManager,
    /// AutoCompleteManager and ActionUserManager handlers of WebCore.
    /// </summary>
    [Collection("server")]
    public class OrganizationTests
    {
        private const int TopDepartmentId = 1;
        private const int TopPositionId = 1;
        private readonly ServerFixture server;

        public OrganizationTests(ServerFixture server)
        {
            this.server = server;
        }

        [Fact]
        public async Task DepartmentsAreMadeMovedAndReadAsATree()
        {
            int sales = await CreateDepartmentAsync(TopDepartmentId, "Sales");
            int europe = await CreateDepartmentAsync(TopDepartmentId, "Europe");

            JsonElement moved = await CallAsync("ChangeParentDepartment", ("departmentId", sales.ToString()), ("newParentDepartmentId", europe.ToString()));
            JsonElement children = await CallAsync("LoadDepartmentChildren", ("deptId", europe.ToString()), ("loadType", "8"));

            Assert.Equal(0, moved.GetProperty("result").GetInt32());
            JsonElement child = Assert.Single(children.GetProperty("departments").EnumerateArray());
            Assert.Equal(sales, child.GetProperty("id").GetInt32());
            Assert.Equal("Europe", child.GetProperty("parentName").GetString());
        }

        [Fact]
        public async Task DepartmentChangesThatBreakTheRulesAreRefused()
        {
            string code = Unique("D");
            int parent = await CreateDepartmentAsync(TopDepartmentId, "Parent", code);
            int child = await CreateDepartmentAsync(parent, "Child");

            JsonElement sameCode = await CallAsync("InsertDepartment", ("ParentDeptId", "1"), ("name", "Other"), ("code", code), ("level", "0"));
            JsonElement emptyName = await CallAsync("InsertDepartment", ("ParentDeptId", "1"), ("name", ""), ("level", "0"));
            JsonElement underOwnChild = await CallAsync("ChangeParentDepartment", ("departmentId", parent.ToString()), ("newParentDepartmentId", child.ToString()));
            JsonElement notEmpty = await CallAsync("DeleteDepartment", ("deptId", parent.ToString()));
            int staffed = await CreateDepartmentAsync(TopDepartmentId, "Staffed");
            await CallAsync("InsertUser", ("departmentId", staffed.ToString()), ("loginName", Unique("m")), ("userRealName", "Member"), ("folderMaxSize", "0"));
            JsonElement withMember = await CallAsync("DeleteDepartment", ("deptId", staffed.ToString()));
            JsonElement empty = await CallAsync("DeleteDepartment", ("deptId", child.ToString()));
            JsonElement unknown = await CallAsync("DeleteDepartment", ("deptId", "999999"));

            Assert.Equal(1, sameCode.GetProperty("result").GetInt32());
            Assert.Equal(1, emptyName.GetProperty("result").GetInt32());
            Assert.Equal(1, underOwnChild.GetProperty("result").GetInt32());
            Assert.Equal(1, notEmpty.GetProperty("result").GetInt32());
            Assert.Equal(1, withMember.GetProperty("result").GetInt32());
            Assert.Equal(0, empty.GetProperty("result").GetInt32());
            Assert.Equal(301, unknown.GetProperty("result").GetInt32());
        }

        [Fact]
        public async Task UserMadeByTheAdministratorSignsInUntilDisabled()
        {
            await SetDefaultPasswordAsync();
            string account = Unique("u");
            int user = await CreateUserAsync(account);

            string token = await server.SignInAsync(account, "Start@2026");
            JsonElement disabled = await CallAsync("ChangeUserStateByUserId", ("userId", user.ToString()), ("userState", "2"));
            string refused = await server.SignInAsync(account, "Start@2026");
            JsonElement enabled = await CallAsync("ChangeUserStateByUserId", ("userId", user.ToString()), ("userState", "1"));

            Assert.Matches("^[0-9a-f]{32}$", token);
            Assert.Equal(0, disabled.GetProperty("result").GetInt32());
            Assert.DoesNotMatch("^[0-9a-f]{32}$", refused);
            Assert.Equal(0, enabled.GetProperty("result").GetInt32());
            Assert.Matches("^[0-9a-f]{32}$", await server.SignInAsync(account, "Start@2026"));
        }

        [Fact]
        public async Task ResetPasswordsTakeTheDefaultPasswordOfTheStrategy()
        {
            await SetDefaultPasswordAsync();
            string account = Unique("r"), other = Unique("r");
            int user = await CreateUserAsync(account);
            int second = await CreateUserAsync(other);
            await server.ExecuteAsync($"UPDATE UserModel SET Password = UPPER(MD5('Other@2026')) WHERE Account IN ('{account}', '{other}')");
            string secondId = (await CallAsync("LoadUser", ("userId", second.ToString()))).GetProperty("user").GetProperty("guid").GetString();

            JsonElement reset = await CallAsync("ResetUserPassword", ("userIds", user + ",x"));
            JsonElement resetOnPage = await AdminPostAsync("/Admin/User/ResetPassword", ("userIds", secondId));
            JsonElement strategy = JsonDocument.Parse((await server.VDriveAsync("OrgnizationManager", "GetUserPwdStrategy", await AdminTokenAsync())).GetProperty("Result").GetString()).RootElement;

            Assert.Equal(0, reset.GetProperty("result").GetInt32());
            Assert.Contains("Start@2026", resetOnPage.GetProperty("message").GetString());
            Assert.DoesNotMatch("^[0-9a-f]{32}$", await server.SignInAsync(account, "Other@2026"));
            Assert.Matches("^[0-9a-f]{32}$", await server.SignInAsync(account, "Start@2026"));
            Assert.Matches("^[0-9a-f]{32}$", await server.SignInAsync(other, "Start@2026"));
            Assert.Equal("Start@2026", strategy.GetProperty("UserPwdStrategy").GetProperty("PwdDefaultValue").GetString());
        }

        [Fact]
        public async Task UsersAreRefusedWithATakenOrEmptyAccountAndFoundBySearch()
        {
            string account = Unique("s");
            int user = await CreateUserAsync(account);

            JsonElement taken = await CallAsync("InsertUser", ("departmentId", "1"), ("loginName", account), ("userRealName", "Again"), ("folderMaxSize", "0"));
            JsonElement empty = await CallAsync("InsertUser", ("departmentId", "1"), ("loginName", ""), ("userRealName", "Nobody"), ("folderMaxSize", "0"));
            JsonElement found = await CallAsync("SearchUserListPaged", ("searchContent", account), ("pageNum", "1"), ("pageSize", "10"));
            JsonElement suggested = await CallAsync("GetUsers", "AutoCompleteManager", ("key", account));
            JsonElement deleted = await CallAsync("DeleteUser", ("userIds", user.ToString()));
            JsonElement gone = await CallAsync("SearchUserListPaged", ("searchContent", account), ("pageNum", "1"), ("pageSize", "10"));

            Assert.Equal(1, taken.GetProperty("result").GetInt32());
            Assert.Equal(1, empty.GetProperty("result").GetInt32());
            Assert.Equal(user, Assert.Single(found.GetProperty("userlist").EnumerateArray()).GetProperty("id").GetInt32());
            Assert.Equal(user + ",1", Assert.Single(suggested.GetProperty("autoCompleteList").EnumerateArray()).GetProperty("value").GetString());
            Assert.Equal(0, deleted.GetProperty("result").GetInt32());
            Assert.Equal(0, gone.GetProperty("totalCount").GetInt32());
            JsonElement noSize = await CallAsync("InsertUser", ("departmentId", "1"), ("loginName", Unique("z")), ("userRealName", "No size"), ("folderMaxSize", ""));
            Assert.Equal(0, noSize.GetProperty("result").GetInt32());
        }

        [Fact]
        public async Task PositionHoldsTheUsersPutInIt()
        {
            JsonElement created = await CallAsync("InsertPosition", ("parentPositionId", TopPositionId.ToString()), ("name", "Clerk"), ("remark", "front desk"));
            int position = created.GetProperty("position").GetProperty("id").GetInt32();
            int user = await CreateUserAsync(Unique("p"));

            JsonElement added = await CallAsync("AddUserToPosition", ("positionId", position.ToString()), ("userIds", user.ToString()));
            JsonElement listed = await CallAsync("GetPagedUsersInPosition", ("positionId", position.ToString()), ("pageNum", "1"));
            JsonElement notEmpty = await CallAsync("DeletePosition", ("positionId", position.ToString()));

            Assert.Equal(0, added.GetProperty("result").GetInt32());
            Assert.Equal(user, Assert.Single(listed.GetProperty("users").EnumerateArray()).GetProperty("id").GetInt32());
            Assert.Equal(1, notEmpty.GetProperty("result").GetInt32());
        }

        [Fact]
        public async Task GroupMembersAreAddedListedAndRemoved()
        {
            JsonElement created = await CallAsync("InsertUserGroup", ("parentUserGroupId", "0"), ("name", "Editors"), ("remark", "b4"));
            int group = created.GetProperty("userGroup").GetProperty("id").GetInt32();
            int first = await CreateUserAsync(Unique("g"));
            int second = await CreateUserAsync(Unique("g"));

            JsonElement added = await CallAsync("AddUserToUserGroup", ("userGroupId", group.ToString()), ("userIds", first + "," + second), ("childGroups", ""));
            JsonElement removed = await CallAsync("RemoveUserFromUserGroup", ("userGroupId", group.ToString()), ("userIds", first.ToString()), ("childGroups", ""));
            JsonElement listed = await CallAsync("GetPagedUsersInUserGroup", ("userGroupId", group.ToString()), ("pageNum", "1"));

            Assert.Equal(2, added.GetProperty("users").GetArrayLength());
            Assert.Equal(0, removed.GetProperty("result").GetInt32());
            Assert.Equal(second, Assert.Single(listed.GetProperty("users").EnumerateArray()).GetProperty("id").GetInt32());
        }

        [Fact]
        public async Task SystemGroupCantBeChangedAndAGroupNotMovedIntoItsChild()
        {
            JsonElement parent = await CallAsync("InsertUserGroup", ("parentUserGroupId", "0"), ("name", "Outer"), ("remark", ""));
            int outer = parent.GetProperty("userGroup").GetProperty("id").GetInt32();
            JsonElement child = await CallAsync("InsertUserGroup", ("parentUserGroupId", outer.ToString()), ("name", "Inner"), ("remark", ""));
            int inner = child.GetProperty("userGroup").GetProperty("id").GetInt32();

            JsonElement system = await CallAsync("DeleteUserGroup", ("userGroupId", "1"));
            JsonElement loop = await CallAsync("UpdateParentForUserGroup", ("UserGroupId", outer.ToString()), ("oldParentUserGroupId", "0"), ("newParentUserGroupId", inner.ToString()));
            JsonElement emptyName = await CallAsync("InsertUserGroup", ("parentUserGroupId", "0"), ("name", ""), ("remark", ""));

            Assert.Equal(1, system.GetProperty("result").GetInt32());
            Assert.Equal(1, loop.GetProperty("result").GetInt32());
            Assert.Equal(1, emptyName.GetProperty("result").GetInt32());
        }

        [Fact]
        public async Task OnlineAndActiveUsersShowTheSignIn()
        {
            await AdminTokenAsync();
            string today = DateTime.Now.ToString("yyyy-MM-dd");

            JsonElement online = await CallAsync("GetOnlineUsers", "ActionUserManager");
            JsonElement active = await CallAsync("FindActUserAggereate", "ActionUserManager", ("begTime", today), ("endTime", today), ("type", "1"));

            Assert.Contains(online.GetProperty("onlineUsers").EnumerateArray(), u => u.GetProperty("NameAccount").GetString() == "admin(admin)");
            Assert.True(Assert.Single(active.GetProperty("actAgg").EnumerateArray()).GetProperty("Count").GetInt32() >= 1);
        }

        [Fact]
        public async Task IntegratedSignInTestTakesOnlyTheAccountsPassword()
        {
            await SetDefaultPasswordAsync();
            string account = Unique("i");
            await CreateUserAsync(account);

            JsonElement right = await CallAsync("TestIntegrateAuth", ("json", "{\"account\":\"" + account + "\",\"password\":\"Start@2026\",\"template\":\"ad\"}"));
            JsonElement wrong = await CallAsync("TestIntegrateAuth", ("json", "{\"account\":\"" + account + "\",\"password\":\"Wrong@2026\",\"template\":\"ad\"}"));

            Assert.Equal(0, right.GetProperty("result").GetInt32());
            Assert.Equal(1, wrong.GetProperty("result").GetInt32());
            Assert.Equal("0", wrong.GetProperty("wrongCount").GetString());
        }

        [Fact]
        public async Task FolderPermissionsOfALeavingUserAreCountedAndHandedToAnother()
        {
            int leaving = await CreateUserAsync(Unique("l"));
            int heir = await CreateUserAsync(Unique("h"));
            string token = await AdminTokenAsync();
            JsonElement folder = await server.WebCoreAsync("WebClient", "CreateFolder", token, ("parentFolderId", "1"), ("name", Unique("Handover")));
            string folderId = folder.GetProperty("folder").GetProperty("id").GetInt32().ToString();
            await server.WebCoreAsync("WebClient", "SetPermission", token, ("folderId", folderId), ("permTemplate", "0"), ("permission", $"1,{leaving},1,1,0,0,,,,0,0,0\n"));

            JsonElement before = await CallAsync("GetFileAndFolderPermissionCount", ("identity", leaving.ToString()));
            JsonElement handed = await CallAsync("RemoveFunAndObjPermissionsByUserId", ("identity", leaving.ToString()), ("newidentity", heir.ToString()));
            JsonElement after = await CallAsync("GetFileAndFolderPermissionCount", ("identity", leaving.ToString()));
            JsonElement heirs = await CallAsync("GetFileAndFolderPermissionCount", ("identity", heir.ToString()));
            JsonElement unknown = await CallAsync("GetFileAndFolderPermissionCount", ("identity", "999999"));

            Assert.Equal(1, before.GetProperty("countnum").GetInt32());
            Assert.Equal(0, handed.GetProperty("result").GetInt32());
            Assert.Equal(0, after.GetProperty("countnum").GetInt32());
            Assert.Equal(1, heirs.GetProperty("countnum").GetInt32());
            Assert.Equal(203, unknown.GetProperty("result").GetInt32());
        }

        [Fact]
        public async Task ALeavingUsersFolderPermissionGoesToWhoTakesOverAndTheAccountIsClosed()
        {
            int leaving = await CreateUserAsync(Unique("l"));
            int heir = await CreateUserAsync(Unique("h"));
            string token = await AdminTokenAsync();
            await server.WebCoreAsync("DocPermissionManager", "CreatePermCategory", token, ("entryType", "1"), ("perm", "3"), ("permFolders", "3"), ("permFiles", "3"), ("permFileVers", "0"),
                ("permFileAttachs", "0"), ("languageCode", "zh-cn"), ("permName", Unique("Editor")), ("permSummary", "undefined"), ("strCategory", ""));
            JsonElement folder = await server.WebCoreAsync("WebClient", "CreateFolder", token, ("parentFolderId", "1"), ("name", Unique("Leaving")));
            string folderId = folder.GetProperty("folder").GetProperty("id").GetInt32().ToString();
            await server.WebCoreAsync("WebClient", "SetPermission", token, ("folderId", folderId), ("permTemplate", "0"), ("permission", $"1,{leaving},1,1,0,0,,,,0,0,0\n"));

            JsonElement information = await CallAsync("GetLogoutUserInformation", ("userId", leaving.ToString()));
            JsonElement assigned = await CallAsync("UserAssignment", ("leavingUserId", leaving.ToString()), ("ndUserId", heir.ToString()), ("FolderId", folderId), ("isDelete", "false"));
            JsonElement heirs = await CallAsync("GetFileAndFolderPermissionCount", ("identity", heir.ToString()));

            Assert.Equal(1, information.GetProperty("documentCount").GetInt32());
            Assert.Equal(0, assigned.GetProperty("Result").GetInt32());
            Assert.Equal(1, heirs.GetProperty("countnum").GetInt32());
            Assert.Equal(2, Convert.ToInt32(await server.ExecuteScalarAsync("SELECT Status FROM UserModel WHERE IdentityId = " + leaving)));
        }

        [Fact]
        public async Task FolderPermissionReportNamesThePositionAboveAPosition()
        {
            JsonElement created = await CallAsync("InsertPosition", ("parentPositionId", TopPositionId.ToString()), ("name", "Auditor"), ("remark", ""));
            int position = created.GetProperty("position").GetProperty("id").GetInt32();
            string token = await AdminTokenAsync();
            JsonElement folder = await server.WebCoreAsync("WebClient", "CreateFolder", token, ("parentFolderId", "1"), ("name", Unique("Audit")));
            string folderId = folder.GetProperty("folder").GetProperty("id").GetInt32().ToString();
            await server.WebCoreAsync("WebClient", "SetPermission", token, ("folderId", folderId), ("permTemplate", "0"), ("permission", $"4,{position},1,1,0,0,,,,0,0,0\n"));

            JsonElement report = await server.WebCoreAsync("RptUserPermManager", "GetAllFolderPermission", token, ("folderId", folderId));

            JsonElement entry = Assert.Single(report.GetProperty("permissions").EnumerateArray(), p => p.GetProperty("memberType").GetInt32() == 4 && p.GetProperty("memberId").GetInt32() == position);
            Assert.Equal(TopPositionId, entry.GetProperty("parentId").GetInt32());
        }

        [Fact]
        public async Task FilesAUserMadeAreFoundByNameAndThePersonalFoldersListed()
        {
            string token = await AdminTokenAsync();
            string name = Unique("found");
            await server.UploadAsync(token, 1, name + ".txt", System.Text.Encoding.UTF8.GetBytes("found"));
            string admin = (await server.ExecuteScalarAsync("SELECT IdentityId FROM UserModel WHERE Account = 'admin'")).ToString();
            string user = await server.SignInNewUserAsync();
            await server.WebCoreAsync("WebClient", "GetUserByTokenInPreview", user);
            string account = (string)await server.ExecuteScalarAsync($"SELECT u.Account FROM UserModel u JOIN SignedInUserModel s ON s.UserId = u.ID WHERE s.Token = '{user}'");

            JsonElement found = await CallAsync("GetFileBySerach", ("userId", admin), ("filename", name), ("pageNum", "1"), ("pageSize", "10"), ("sortType", "fileName"), ("sortDesc", "false"));
            JsonElement folders = await CallAsync("GetAllPersonFolder", ("pageIndex", "1"), ("pageLength", "10000"));
            JsonElement badPage = await CallAsync("GetAllPersonFolder", ("pageIndex", "0"), ("pageLength", "10"));

            Assert.Equal(name + ".txt", Assert.Single(found.GetProperty("data").EnumerateArray()).GetProperty("fileName").GetString());
            Assert.Contains(folders.GetProperty("result").EnumerateArray(), f => f.GetProperty("FolderName").GetString() == account);
            Assert.Equal(4505, badPage.GetProperty("result").GetInt32());
        }

        [Fact]
        public async Task ReadApiGivesTheChildDepartmentsAndPositions()
        {
            int department = await CreateDepartmentAsync(TopDepartmentId, "Read");
            int child = await CreateDepartmentAsync(department, "ReadChild");
            JsonElement created = await CallAsync("InsertPosition", ("parentPositionId", TopPositionId.ToString()), ("name", "Reader"), ("remark", ""));
            int position = created.GetProperty("position").GetProperty("id").GetInt32();
            string token = await AdminTokenAsync();

            JsonElement departments = await GetAsync($"/Api/DeptRead/GetChildDepartmentListByIdentityId?token={token}&deptId={department}");
            JsonElement positions = await GetAsync($"/Api/PositionRead/GetChildPositionListByIdentityId?token={token}&positionId={TopPositionId}");

            JsonElement found = Assert.Single(departments.EnumerateArray());
            Assert.Equal(child, found.GetProperty("IdentityId").GetInt32());
            Assert.Equal("Read", found.GetProperty("ParentName").GetString());
            Assert.Contains(positions.EnumerateArray(), p => p.GetProperty("IdentityId").GetInt32() == position);
            JsonElement ofSeveral = await GetAsync($"/Api/PositionRead/GetChildPositionListByIdentityIds?token={token}&positionIds={TopPositionId},x");
            Assert.Contains(ofSeveral.EnumerateArray(), p => p.GetProperty("IdentityId").GetInt32() == position);
            Assert.Empty((await GetAsync($"/Api/PositionRead/GetChildPositionListByIdentityId?token={token}&positionId=999999")).EnumerateArray());
            Assert.Empty((await GetAsync($"/Api/PositionRead/GetChildPositionListByIdentityIds?token={token}&positionIds=999999")).EnumerateArray());
            Assert.Equal(position, Assert.Single((await GetAsync($"/Api/PositionRead/GetPositionInfoByIdentityIds?token={token}&positionIds=999999,{position}")).EnumerateArray()).GetProperty("IdentityId").GetInt32());
        }

        [Fact]
        public async Task OrgShareSearchFindsTheMembersMadeByName()
        {
            string name = Unique("Share");
            int department = await CreateDepartmentAsync(TopDepartmentId, name);
            int user = await CreateUserAsync(name.ToLowerInvariant());
            var form = new Dictionary<string, string>
            {
                { "token", await AdminTokenAsync() }, { "whereInfo.SearchContent", name.ToLowerInvariant() },
                { "whereInfo.AllowUser", "true" }, { "whereInfo.AllowDept", "true" }, { "whereInfo.AllowGroup", "true" }
            };

            HttpResponseMessage response = await server.Client.PostAsync("/Api/OrgShare/Search?topNum=10", new FormUrlEncodedContent(form));
            JsonElement result = JsonDocument.Parse(await response.Content.ReadAsStringAsync()).RootElement;

            Assert.Equal(2, result.GetProperty("MemberList").GetArrayLength());
            Assert.Equal(user, Assert.Single(result.GetProperty("UserList").EnumerateArray()).GetProperty("IdentityId").GetInt32());
            Assert.Equal(name, Assert.Single(result.GetProperty("DeptList").EnumerateArray()).GetProperty("DeptName").GetString());
        }

        [Fact]
        public async Task UserPictureIsKeptAndIntegratedApplicationSignsInAsItsUser()
        {
            string account = Unique("i");
            int user = await CreateUserAsync(account);
            JsonElement found = await CallAsync("LoadUser", ("userId", user.ToString()));
            string token = "0034" + Guid.NewGuid().ToString("N");

            JsonElement uploaded = await CallAsync("UploadUserIcon", ("UserId", user.ToString()), ("Extension", ".png"), ("UserFaceData", "iVBORw0KGgo="));
            JsonElement picture = await CallAsync("GetUserIcon", ("userId", user.ToString()));
            JsonElement saved = await CallAsync("SaveInteg", ("integtoken", token), ("appid", "crm"), ("appname", "CRM"), ("userid", found.GetProperty("user").GetProperty("guid").GetString()));
            JsonElement unknownUser = await CallAsync("SaveInteg", ("integtoken", token + "x"), ("appid", "bad"), ("userid", "nobody"));
            JsonElement asApplication = await CallAsync("GetUserInfoByToken", ("token", token));

            Assert.Equal(0, uploaded.GetProperty("result").GetInt32());
            Assert.Equal("iVBORw0KGgo=", picture.GetProperty("UserFaceData").GetString());
            Assert.Equal(0, saved.GetProperty("result").GetInt32());
            Assert.Equal(1, unknownUser.GetProperty("result").GetInt32());
            Assert.Equal(account, asApplication.GetProperty("userInfo").GetProperty("account").GetString());
        }

        [Fact]
        public async Task GroupAdministrationMakesAGroupAndChangesItsMembers()
        {
            string account = Unique("a");
            int user = await CreateUserAsync(account);
            string userId = (await CallAsync("LoadUser", ("userId", user.ToString()))).GetProperty("user").GetProperty("guid").GetString();
            string code = Unique("G");

            JsonElement created = await AdminPostAsync("/Admin/Group/CreateGroup", ("jsonGroupInfo", "{\"name\":\"Auditors\",\"code\":\"" + code + "\"}"));
            string group = created.GetProperty("data").GetProperty("id").GetString();
            JsonElement sameCode = await AdminPostAsync("/Admin/Group/CreateGroup", ("jsonGroupInfo", "{\"name\":\"Other\",\"code\":\"" + code + "\"}"));
            string member = "[{\"groupId\":\"" + group + "\",\"id\":\"" + userId + "\",\"memberType\":1}]";
            await AdminPostAsync("/Admin/Group/AddMembers", ("jsonMembersInfo", member));
            JsonElement listed = await AdminPostAsync("/Admin/Group/SearchUserInGroupPage", ("groupId", group), ("organizationType", "1"), ("order", "asc"), ("page", "1"), ("rows", "10"));
            JsonElement system = await AdminPostAsync("/Admin/Group/DeleteGroup", ("groupId", "551d47e8c4e344b3a1afbb3cf6019e98"));

            Assert.Equal(0, created.GetProperty("result").GetInt32());
            Assert.Equal(1, sameCode.GetProperty("result").GetInt32());
            Assert.Equal(account, Assert.Single(listed.GetProperty("rows").EnumerateArray()).GetProperty("account").GetString());
            Assert.Equal(1, system.GetProperty("result").GetInt32());
        }

        [Fact]
        public async Task PositionAdministrationMakesPositionsWithALeaderAndPutsAUserInOne()
        {
            string top = (await AdminGetAsync("/Admin/Position/OrgTree"))[0].GetProperty("id").GetString();
            string code = Unique("P");
            JsonElement created = await AdminPostAsync("/Admin/Position/Create", ("json", "{\"name\":\"Analyst\",\"code\":\"" + code + "\",\"parentId\":\"" + top + "\",\"level\":2}"));
            string analyst = created.GetProperty("data").GetProperty("position").GetProperty("id").GetString();
            string lead = (await AdminPostAsync("/Admin/Position/Create", ("json", "{\"name\":\"Lead\",\"code\":\"" + Unique("P") + "\",\"parentId\":\"" + top + "\"}")))
                .GetProperty("data").GetProperty("position").GetProperty("id").GetString();
            JsonElement sameCode = await AdminPostAsync("/Admin/Position/Create", ("json", "{\"name\":\"Other\",\"code\":\"" + code + "\",\"parentId\":\"" + top + "\"}"));
            await AdminPostAsync("/Admin/Position/Edit", ("json", "{\"id\":\"" + analyst + "\",\"name\":\"Analyst\",\"code\":\"" + code + "\",\"parentId\":\"" + lead + "\",\"leaderPositions\":[{\"id\":\"" + lead + "\"}]}"));
            int user = await CreateUserAsync(Unique("p"));
            string userId = (await CallAsync("LoadUser", ("userId", user.ToString()))).GetProperty("user").GetProperty("guid").GetString();
            await AdminPostAsync("/Admin/Position/AddUsers", ("positionId", analyst), ("userIds", userId));
            int identity = (await AdminGetAsync("/Admin/Position/GetPositionInfo?id=" + analyst)).GetProperty("IdentityId").GetInt32();
            JsonElement listed = await CallAsync("GetPagedUsersInPosition", ("positionId", identity.ToString()), ("pageNum", "1"));
            JsonElement read = await AdminGetAsync("/Admin/Position/Get?id=" + analyst);
            JsonElement children = await AdminGetAsync("/Admin/Position/Children?json=" + Uri.EscapeDataString("{\"orgId\":\"" + lead + "\",\"orgType\":4}"));
            JsonElement unled = await AdminPostAsync("/Admin/Position/Edit", ("json", "{\"id\":\"" + analyst + "\",\"name\":\"Analyst\",\"code\":\"" + code + "\",\"parentId\":\"" + lead + "\",\"leaderPositions\":[]}"));
            JsonElement readUnled = await AdminGetAsync("/Admin/Position/Get?id=" + analyst);

            Assert.Equal(0, created.GetProperty("result").GetInt32());
            Assert.Equal(1, sameCode.GetProperty("result").GetInt32());
            Assert.Equal(user, Assert.Single(listed.GetProperty("users").EnumerateArray()).GetProperty("id").GetInt32());
            Assert.Equal(lead, Assert.Single(read.GetProperty("leaderPositions").EnumerateArray()).GetProperty("id").GetString());
            Assert.Equal(analyst, Assert.Single(children.EnumerateArray()).GetProperty("id").GetString());
            Assert.Equal(lead, Assert.Single(unled.GetProperty("data").GetProperty("deletedLeaders").EnumerateArray()).GetProperty("id").GetString());
            Assert.Empty(readUnled.GetProperty("leaderPositions").EnumerateArray());
        }

        [Fact]
        public async Task PositionTreeShowsAUserOnlyWhatItsRightsOnTheDepartmentsGive()
        {
            await SetDefaultPasswordAsync();
            string account = Unique("r");
            int user = await CreateUserAsync(account);
            string userId = (await CallAsync("LoadUser", ("userId", user.ToString()))).GetProperty("user").GetProperty("guid").GetString();
            string token = await server.SignInAsync(account, "Start@2026");
            JsonElement top = (await AdminGetAsync("/Admin/Position/OrgTree"))[0];
            string department = (await AdminGetAsync("/Admin/Position/GetPositionInfo?id=" + top.GetProperty("id").GetString())).GetProperty("DepartmentId").GetString();

            JsonElement before = await GetAsync("/Admin/Position/OrgTree", token);
            await AdminPostAsync("/Admin/Permission/Set", ("json", "[{\"memberId\":\"" + userId + "\",\"memberType\":1,\"value\":1}]"), ("departmentId", department), ("objectType", "Department"));
            JsonElement after = await GetAsync("/Admin/Position/OrgTree", token);

            Assert.Empty(before.EnumerateArray());
            Assert.Equal(7, top.GetProperty("permValue").GetInt64());
            Assert.Equal(1, Assert.Single(after.EnumerateArray()).GetProperty("permValue").GetInt64());
        }

        private async Task<JsonElement> AdminPostAsync(string path, params (string Name, string Value)[] values)
        {
            var request = new HttpRequestMessage(HttpMethod.Post, path) { Content = new FormUrlEncodedContent(values.ToDictionary(v => v.Name, v => v.Value)) };
            request.Headers.Add("Cookie", "token=" + await AdminTokenAsync());
            HttpResponseMessage response = await server.Client.SendAsync(request);
            return JsonDocument.Parse(await response.Content.ReadAsStringAsync()).RootElement;
        }

        private async Task<JsonElement> AdminGetAsync(string path)
        {
            return await GetAsync(path, await AdminTokenAsync());
        }

        private async Task<JsonElement> GetAsync(string path, string token)
        {
            var request = new HttpRequestMessage(HttpMethod.Get, path);
            request.Headers.Add("Cookie", "token=" + token);
            HttpResponseMessage response = await server.Client.SendAsync(request);
            return JsonDocument.Parse(await response.Content.ReadAsStringAsync()).RootElement;
        }

        private async Task SetDefaultPasswordAsync()
        {
            using (var connection = new MySqlConnection(server.ConnectionString))
            {
                await connection.OpenAsync();
                var command = connection.CreateCommand();
                command.CommandText = "REPLACE INTO DmsInstanceCfg (CfgName, CfgValue) VALUES ('passwordStrategy', @strategy)";
                command.Parameters.AddWithValue("@strategy", "{\"DefaultPassword\":\"Start@2026\"}");
                await command.ExecuteNonQueryAsync();
            }
        }

        private async Task<JsonElement> GetAsync(string path)
        {
            HttpResponseMessage response = await server.Client.GetAsync(path);
            return JsonDocument.Parse(await response.Content.ReadAsStringAsync()).RootElement;
        }

        private async Task<int> CreateDepartmentAsync(int parent, string name, string code = null)
        {
            JsonElement result = await CallAsync("InsertDepartment", ("ParentDeptId", parent.ToString()), ("name", name), ("code", code ?? Unique("D")), ("remark", ""), ("level", "0"));
            return result.GetProperty("department").GetProperty("id").GetInt32();
        }

        private async Task<int> CreateUserAsync(string account)
        {
            JsonElement result = await CallAsync("InsertUser", ("departmentId", TopDepartmentId.ToString()), ("loginName", account), ("userRealName", account), ("folderMaxSize", "0"));
            return result.GetProperty("user").GetProperty("id").GetInt32();
        }

        private Task<JsonElement> CallAsync(string fun, params (string Name, string Value)[] values)
        {
            return CallAsync(fun, "OrgnizationManager", values);
        }

        private async Task<JsonElement> CallAsync(string fun, string module, params (string Name, string Value)[] values)
        {
            var form = new Dictionary<string, string> { { "module", module }, { "fun", fun }, { "token", await AdminTokenAsync() } };
            foreach (var value in values)
            {
                form[value.Name] = value.Value;
            }
            HttpResponseMessage response = await server.Client.PostAsync("/WebCore", new FormUrlEncodedContent(form));
            return JsonDocument.Parse(await response.Content.ReadAsStringAsync()).RootElement;
        }

        private static string adminToken;

        private async Task<string> AdminTokenAsync()
        {
            return adminToken ??= await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);
        }

        private static string Unique(string prefix)
        {
            return prefix + Guid.NewGuid().ToString("N").Substring(0, 10);
        }
    }
}
