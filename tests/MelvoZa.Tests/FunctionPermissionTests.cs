using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text.Json;
using System.Threading.Tasks;
using MySqlConnector;
using Xunit;

namespace MelvoZa.Tests
{
    /// <summary>
    /// The members' rights on the functions of the administration, and the administrator rights set on
    /// the organisation, as the pages that check them admit and refuse.
    /// </summary>
    [Collection("server")]
    public class FunctionPermissionTests
    {
        private const string Password = "Pass@1234";
        private const string PasswordStrategyPage = "/Admin/Setup/Index";
        private const string RedPng64x48 = "iVBORw0KGgoAAAANSUhEUgAAAEAAAAAwCAIAAAAuKetIAAAAXElEQVR4nO3PAQkAQBCEwO1f+j6GyAsGGHebOl7QgDxe0IA8XtCAPF7QgDxe0IA8XtCAPF7QgDxe0IA8XtCAPF7QgDxe0IA8XtCAPF7QgDxe0IA8XtCAPF7w+8ADpcH0po8sVC8AAAAASUVORK5CYII=";
        private readonly ServerFixture server;

        public FunctionPermissionTests(ServerFixture server)
        {
            this.server = server;
        }

        [Fact]
        public async Task FunctionGrantedToAGroupIsHeldByItsMembersOnly()
        {
            string admin = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);
            string groupId = await CreateGroupAsync("c1group");
            string member = await CreateUserAsync("c1member", groupId);
            string other = await CreateUserAsync("c1other", null);

            await PostAsync("/Admin/Function/Permissions", admin, ("functionId", "3003"), ("permsJson", "[{\"memberId\":\"" + groupId + "\",\"memberType\":8,\"permValue\":1}]"));

            Assert.Equal(HttpStatusCode.OK, (await GetAsync(PasswordStrategyPage, member)).StatusCode);
            Assert.Equal(HttpStatusCode.Found, (await GetAsync(PasswordStrategyPage, other)).StatusCode);
            JsonElement holders = await GetJsonAsync("/Admin/Function/Permissions?functionId=3003", admin);
            Assert.Equal("c1group", holders.GetProperty("items")[0].GetProperty("memberName").GetString());

            await PostAsync("/Admin/Function/UpdateFunction", admin, ("json", "[{\"functionId\":\"3003\",\"memberId\":\"" + groupId + "\",\"memberType\":8,\"permValue\":1}]"));

            Assert.Equal(HttpStatusCode.OK, (await GetAsync(PasswordStrategyPage, member)).StatusCode);

            await PostAsync("/Admin/Function/DeleteMember", admin, ("memberId", groupId), ("memberType", "Group"));

            Assert.Equal(HttpStatusCode.Found, (await GetAsync(PasswordStrategyPage, member)).StatusCode);
        }

        [Fact]
        public async Task ActionOfAFunctionNotHeldAnswersTheRedirectAndDoesNothing()
        {
            string admin = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);
            string user = await CreateUserAsync("p1user", null);
            string positionId = (string)await ScalarAsync("SELECT MainPositionId FROM UserModel WHERE Account = @p0", ServerFixture.AdminAccount);
            Func<string, Task<HttpResponseMessage>> create = account => server.Client.SendAsync(new HttpRequestMessage(HttpMethod.Post, "/Admin/User/Create")
            {
                Content = new FormUrlEncodedContent(new Dictionary<string, string> { { "json", "{\"name\":\"" + account + "\",\"account\":\"" + account + "\",\"positions\":[{\"positionId\":\"" + positionId + "\",\"main\":true}]}" } }),
                Headers = { { "Cookie", "token=" + user } },
            });

            HttpResponseMessage refused = await create("p1refused");

            Assert.Equal(HttpStatusCode.Found, refused.StatusCode);
            Assert.Equal("/Admin/Error?error=1", refused.Headers.Location.OriginalString);
            Assert.Empty(await refused.Content.ReadAsStringAsync());
            Assert.Null(await UserIdAsync("p1refused"));

            await PostAsync("/Admin/Function/Permissions", admin, ("functionId", "3001"), ("permsJson", "[{\"memberId\":\"" + await UserIdAsync("p1user") + "\",\"memberType\":1,\"permValue\":1}]"));

            Assert.Equal(HttpStatusCode.OK, (await create("p1granted")).StatusCode);
            Assert.NotNull(await UserIdAsync("p1granted"));
        }

        [Fact]
        public async Task AddedMembersHoldNothingUntilGivenARightAndEveryoneReachesAll()
        {
            string admin = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);
            string user = await CreateUserAsync("c1added", null);
            string userId = await UserIdAsync("c1added");

            await PostAsync("/Admin/Function/AddMember", admin, ("json", "[{\"id\":\"" + userId + "\",\"memberType\":1}]"));

            JsonElement members = await GetJsonAsync("/Admin/Function/Memebers", admin);
            Assert.Contains(members.GetProperty("items").EnumerateArray(), m => m.GetProperty("id").GetString() == userId);
            JsonElement functions = await GetJsonAsync("/Admin/Function/MemberFunctions?memberId=" + userId + "&memberType=User", admin);
            Assert.All(functions.GetProperty("items").EnumerateArray(), f => Assert.Equal(0, f.GetProperty("permValue").GetInt32()));
            Assert.Equal(HttpStatusCode.Found, (await GetAsync("/Admin/Setup/LoginStrategy", user)).StatusCode);

            await PostAsync("/Admin/Function/Permissions", admin, ("functionId", "3004"), ("permsJson", "[{\"memberId\":\"everyone\",\"memberType\":16,\"permValue\":1}]"));

            Assert.Equal(HttpStatusCode.OK, (await GetAsync("/Admin/Setup/LoginStrategy", user)).StatusCode);
            string everyoneGroup = (await ScalarAsync("SELECT IdentityId FROM GroupModel WHERE Code = @p0", "Everyone")).ToString();
            await WebCoreAsync("FuncPerm", "SaveMemberFuncPerm", admin, ("memberId", everyoneGroup), ("memberType", "8"), ("state", "1"), ("funcPerms", "3006,1$"));
            Assert.True((await WebCoreAsync("OrgnizationManager", "GetUserFuncPerm", user, ("functionId", "3006"))).GetProperty("isperm").GetBoolean());
        }

        [Fact]
        public async Task CustomNavigationIsSavedUnderAKnownParentAndOnlyItIsDeleted()
        {
            string admin = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);

            JsonElement unknownParent = await PostAsync("/Admin/Function/SaveFunction", admin, ("json", "{\"name\":\"Lost\",\"parentId\":\"no-such-function\"}"));
            JsonElement saved = await PostAsync("/Admin/Function/SaveFunction", admin, ("json", "{\"id\":\"c1nav\",\"name\":\"Reports\",\"parentId\":\"func_code_custom\",\"functionUrl\":\"/reports\"}"));

            Assert.Equal(1, unknownParent.GetProperty("result").GetInt32());
            Assert.Equal(0, saved.GetProperty("result").GetInt32());
            JsonElement navigation = await GetJsonAsync("/Admin/Function/GetNagationInfo", admin);
            Assert.Equal("/reports", navigation.EnumerateArray().Single(f => f.GetProperty("ID").GetString() == "c1nav").GetProperty("Url").GetString());

            JsonElement notCustom = await PostAsync("/Admin/Function/DeleteCustomFunction", admin, ("functionId", "3001"));
            JsonElement deleted = await PostAsync("/Admin/Function/DeleteCustomFunction", admin, ("functionId", "c1nav"));

            Assert.Equal(1, notCustom.GetProperty("result").GetInt32());
            Assert.Equal(0, deleted.GetProperty("result").GetInt32());
            Assert.Empty((await GetJsonAsync("/Admin/Function/GetNagationInfo", admin)).EnumerateArray().Where(f => f.GetProperty("ID").GetString() == "c1nav"));
        }

        [Fact]
        public async Task AdministratorRightsAreSetAndReadOnTheOrganisation()
        {
            string admin = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);
            string managerToken = await CreateUserAsync("c2manager", null);
            string viewerToken = await CreateUserAsync("c2viewer", null);
            string manager = await UserIdAsync("c2manager");
            string viewer = await UserIdAsync("c2viewer");
            string members = "[{\"memberId\":\"" + manager + "\",\"memberType\":1,\"value\":7},{\"memberId\":\"" + viewer + "\",\"memberType\":1,\"value\":1}]";

            await PostAsync("/Admin/Permission/Set", admin, ("json", members), ("departmentId", "c2department"), ("objectType", "Department"));
            await PostAsync("/Admin/Permission/Set", admin, ("json", members), ("departmentId", "c2department"), ("objectType", "Organization"));

            JsonElement read = await GetJsonAsync("/Admin/Permission/Get?departmentId=c2department&objectType=Department", admin);
            Assert.Equal(7, read.EnumerateArray().Single(p => p.GetProperty("memberId").GetString() == manager).GetProperty("value").GetInt32());
            Assert.Equal("c2viewer", read.EnumerateArray().Single(p => p.GetProperty("memberId").GetString() == viewer).GetProperty("memberName").GetString());
            Assert.Empty((await GetJsonAsync("/Admin/Permission/Get?departmentId=c2department&objectType=DepartmentView", admin)).EnumerateArray());
            Assert.True((await WebCoreAsync("OrgnizationManager", "GetUserFuncPerm", managerToken, ("functionId", "3001"))).GetProperty("isperm").GetBoolean());
            Assert.False((await WebCoreAsync("OrgnizationManager", "GetUserFuncPerm", viewerToken, ("functionId", "3001"))).GetProperty("isperm").GetBoolean());
        }

        [Fact]
        public async Task NumberedFunctionGrantedToAGroupThroughTheHandlersIsHeldByItsMembersOnly()
        {
            string admin = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);
            string groupId = await CreateGroupAsync("c1numbered");
            string member = await CreateUserAsync("c1nmember", groupId);
            string other = await CreateUserAsync("c1nother", null);
            string group = (await ScalarAsync("SELECT IdentityId FROM GroupModel WHERE ID = @p0", groupId)).ToString();

            JsonElement created = await WebCoreAsync("FuncPerm", "CreateFuncPerm", admin, ("funcPermData", "2100|Storage reports|Reports of the storage"));
            JsonElement again = await WebCoreAsync("FuncPerm", "CreateFuncPerm", admin, ("funcPermData", "2100|Again|"));
            await WebCoreAsync("FuncPerm", "SaveMemberFuncPerm", admin, ("memberId", group), ("memberType", "8"), ("state", "1"), ("funcPerms", "2100,1$"));

            Assert.Equal(0, created.GetProperty("result").GetInt32());
            Assert.Equal(1, again.GetProperty("result").GetInt32());
            Assert.Equal("c1numbered", (await WebCoreAsync("FuncPerm", "LoadMembers", admin, ("strFuncId", "2100"))).GetProperty("Members")[0].GetProperty("memberName").GetString());
            Assert.True((await WebCoreAsync("OrgnizationManager", "GetUserFuncPerm", member, ("functionId", "2100"))).GetProperty("isperm").GetBoolean());
            Assert.False((await WebCoreAsync("OrgnizationManager", "GetUserFuncPerm", other, ("functionId", "2100"))).GetProperty("isperm").GetBoolean());

            await WebCoreAsync("FuncPerm", "DeleteMembers", admin, ("funcIds", "\n2100"), ("permTypes", "\n8"), ("userOrGroupIds", "\n" + group));

            Assert.False((await WebCoreAsync("OrgnizationManager", "GetUserFuncPerm", member, ("functionId", "2100"))).GetProperty("isperm").GetBoolean());
        }

        [Fact]
        public async Task UnlicensedFunctionsAreHiddenAndBadIdsRefused()
        {
            string admin = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);
            await WebCoreAsync("FuncPerm", "CreateFuncPerm", admin, ("funcPermData", "1003|Metadata|Licensed with the metadata module"));

            JsonElement functions = await WebCoreAsync("FuncPerm", "GetAllFunctions", admin);
            JsonElement noId = await WebCoreAsync("FuncPerm", "LoadGroupPerm", admin, ("strFuncId", ""));
            JsonElement badId = await WebCoreAsync("FuncPerm", "DeleteFuncPerm", admin, ("strgFuncId", "\nabc"));
            JsonElement unknownId = await WebCoreAsync("FuncPerm", "DeleteFuncPerm", admin, ("strgFuncId", "\n9999"));

            Assert.Contains(functions.GetProperty("functions").EnumerateArray(), f => f.GetProperty("FuncId").GetInt32() == 3001);
            Assert.DoesNotContain(functions.GetProperty("functions").EnumerateArray(), f => f.GetProperty("FuncId").GetInt32() == 1003);
            Assert.Equal(2, noId.GetProperty("result").GetInt32());
            Assert.Equal(1, badId.GetProperty("result").GetInt32());
            Assert.Equal(1, unknownId.GetProperty("result").GetInt32());
        }

        [Fact]
        public async Task NavigationIconIsUploadedSmallServedAndDeleted()
        {
            string admin = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);
            var upload = new MultipartFormDataContent
            {
                { new StringContent("FunctionManager"), "module" },
                { new StringContent("SaveBase64Img"), "fun" },
                { new StringContent(admin), "token" },
                { new StringContent("external/icon-backstrage-nav/custom"), "savePath" },
                { new ByteArrayContent(Convert.FromBase64String(RedPng64x48)), "file", "icon.png" },
            };

            JsonElement saved = JsonDocument.Parse(await (await server.Client.PostAsync("/WebCore", upload)).Content.ReadAsStringAsync()).RootElement;

            Assert.Equal(0, saved.GetProperty("result").GetInt32());
            string icon = (await WebCoreAsync("FunctionManager", "GetNavIconList", admin)).GetProperty("navIconList")[0].GetProperty("Icon").GetString();
            Assert.StartsWith("/external/icon-backstrage-nav/custom/", icon);
            byte[] served = await server.Client.GetByteArrayAsync(icon);
            Assert.Equal(32, served[19]);

            await WebCoreAsync("FunctionManager", "DeleteNavIcon", admin, ("fileName", icon.Substring(icon.LastIndexOf('/') + 1)), ("deletePath", "external/icon-backstrage-nav/custom"));

            Assert.Empty((await WebCoreAsync("FunctionManager", "GetNavIconList", admin)).GetProperty("navIconList").EnumerateArray());
        }

        private async Task<string> CreateGroupAsync(string name)
        {
            string groupId = Guid.NewGuid().ToString("N");
            await ExecuteAsync("INSERT INTO GroupModel (ID, Code, Name, GroupType, CreatorId, CreateTime) VALUES (@p0, @p1, @p1, 0, 'system', NOW())", groupId, name);
            return groupId;
        }

        /// <summary>
        /// Writes a user with the password "Pass@1234" (in the given group, if any) and signs it in.
        /// </summary>
        private async Task<string> CreateUserAsync(string account, string groupId)
        {
            string userId = Guid.NewGuid().ToString("N");
            await ExecuteAsync("INSERT INTO UserModel (ID, Account, Name, Password, Status, Role, Gender, PasswordWrongCount, EnablePersonFolder, MaxFolderSzie, PasswordLastChangeTime, CreateTime) "
                + "VALUES (@p0, @p1, @p1, UPPER(MD5(@p2)), 0, 0, 0, 0, 0, 0, NOW(), NOW())", userId, account, Password);
            if (groupId != null)
            {
                await ExecuteAsync("INSERT INTO GroupMemberModel (GroupId, UserId) VALUES (@p0, @p1)", groupId, userId);
            }
            return await server.SignInAsync(account, Password);
        }

        private async Task<string> UserIdAsync(string account)
        {
            return (string)await ScalarAsync("SELECT ID FROM UserModel WHERE Account = @p0", account);
        }

        private async Task<object> ScalarAsync(string sql, string value)
        {
            using (var connection = new MySqlConnection(server.ConnectionString))
            {
                await connection.OpenAsync();
                var command = new MySqlCommand(sql, connection);
                command.Parameters.AddWithValue("@p0", value);
                return await command.ExecuteScalarAsync();
            }
        }

        private async Task ExecuteAsync(string sql, params object[] values)
        {
            using (var connection = new MySqlConnection(server.ConnectionString))
            {
                await connection.OpenAsync();
                var command = new MySqlCommand(sql, connection);
                for (int i = 0; i < values.Length; i++)
                {
                    command.Parameters.AddWithValue("@p" + i, values[i]);
                }
                await command.ExecuteNonQueryAsync();
            }
        }

        private async Task<JsonElement> WebCoreAsync(string module, string fun, string token, params (string Name, string Value)[] form)
        {
            var values = new Dictionary<string, string> { { "module", module }, { "fun", fun }, { "token", token } };
            foreach (var (name, value) in form)
            {
                values[name] = value;
            }
            HttpResponseMessage response = await server.Client.PostAsync("/WebCore", new FormUrlEncodedContent(values));
            return JsonDocument.Parse(await response.Content.ReadAsStringAsync()).RootElement;
        }

        private async Task<HttpResponseMessage> GetAsync(string path, string token)
        {
            var request = new HttpRequestMessage(HttpMethod.Get, path);
            request.Headers.Add("Cookie", "token=" + token);
            return await server.Client.SendAsync(request);
        }

        private async Task<JsonElement> GetJsonAsync(string path, string token)
        {
            return JsonDocument.Parse(await (await GetAsync(path, token)).Content.ReadAsStringAsync()).RootElement;
        }

        private async Task<JsonElement> PostAsync(string path, string token, params (string Name, string Value)[] form)
        {
            var request = new HttpRequestMessage(HttpMethod.Post, path)
            {
                Content = new FormUrlEncodedContent(form.Select(f => new KeyValuePair<string, string>(f.Name, f.Value))),
            };
            request.Headers.Add("Cookie", "token=" + token);
            HttpResponseMessage response = await server.Client.SendAsync(request);
            return JsonDocument.Parse(await response.Content.ReadAsStringAsync()).RootElement;
        }
    }
}
