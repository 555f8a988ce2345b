using System;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using Xunit;

namespace MelvoZa.Tests
{
    /// <summary>
    /// Team folders: a folder made in the teams' top folder is a team of its creator; the user a leaving owner's
    /// teams are handed to sees them in the team lists and the tree; the steps on a dissolved team's folders act as
    /// its owner only for an administrator, and move only what the user may move.
    /// </summary>
    [Collection("server")]
    public class TeamTests
    {
        private readonly ServerFixture server;

        public TeamTests(ServerFixture server)
        {
            this.server = server;
        }

        private async Task<JsonElement[]> TeamsAsync(string token, string fun)
        {
            JsonElement list = await server.WebCoreAsync("WebClient", fun, token, ("fId", "7"), ("needUserType", "true"));
            Assert.Equal(0, list.GetProperty("result").GetInt32());
            return list.GetProperty("teamList").EnumerateArray().ToArray();
        }

        private async Task<int> IdentityOfAsync(string token)
        {
            return Convert.ToInt32(await server.ExecuteScalarAsync($"SELECT UserIdentityId FROM SignedInUserModel WHERE Token = '{token}'"));
        }

        [Fact]
        public async Task TeamMadeInTheTeamsFolderIsSeenByTheUserItIsHandedTo()
        {
            string owner = await server.SignInNewUserAsync();
            string name = "Team " + Guid.NewGuid().ToString("N");
            JsonElement created = await server.WebCoreAsync("WebClient", "CreateFolder", owner, ("name", name), ("parentFolderId", "7"), ("remark", "ours"));
            Assert.Equal(0, created.GetProperty("result").GetInt32());
            int teamId = created.GetProperty("teamId").GetInt32();
            Assert.Equal(created.GetProperty("folder").GetProperty("id").GetInt32(), teamId);
            JsonElement own = (await TeamsAsync(owner, "GetTeamChildren")).Single(t => t.GetProperty("teamId").GetInt32() == teamId);
            Assert.Equal(1, own.GetProperty("currentTeamUserType").GetInt32());
            Assert.Equal(1, own.GetProperty("teamUserCount").GetInt32());

            string heir = await server.SignInNewUserAsync();
            Assert.DoesNotContain(await TeamsAsync(heir, "GetMyTeamChildren"), t => t.GetProperty("teamId").GetInt32() == teamId);
            string admin = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);
            JsonElement handed = await server.WebCoreAsync("OrgnizationManager", "UserAssignment", admin, ("leavingUserId", (await IdentityOfAsync(owner)).ToString()),
                ("ndUserId", (await IdentityOfAsync(heir)).ToString()), ("FolderId", "1"), ("isDelete", "true"));
            Assert.Equal(0, handed.GetProperty("Result").GetInt32());

            JsonElement seen = (await TeamsAsync(heir, "GetTeamChildren")).Single(t => t.GetProperty("teamId").GetInt32() == teamId);
            Assert.Equal(name, seen.GetProperty("teamName").GetString());
            Assert.Equal("ours", seen.GetProperty("teamRemark").GetString());
            Assert.Equal(1, seen.GetProperty("currentTeamUserType").GetInt32());
            Assert.Equal(await IdentityOfAsync(heir), seen.GetProperty("teamOwner").GetInt32());
            Assert.Contains(await TeamsAsync(heir, "GetMyTeamChildren"), t => t.GetProperty("teamId").GetInt32() == teamId);
            JsonElement tree = await server.WebCoreAsync("WebClient", "LoadChildren", heir, ("fId", "7"), ("loadType", "2"));
            Assert.Contains(tree.GetProperty("folders").EnumerateArray(), f => f.GetProperty("id").GetInt32() == teamId && f.GetProperty("name").GetString() == name);
        }

        private async Task<int> TeamFolderAsync(string owner, int parentId)
        {
            JsonElement created = await server.WebCoreAsync("WebClient", "CreateFolder", owner, ("name", "T" + Guid.NewGuid().ToString("N")), ("parentFolderId", parentId.ToString()));
            return created.GetProperty("folder").GetProperty("id").GetInt32();
        }

        [Fact]
        public async Task DissolvedTeamStepsNamingTheOwnerActAsTheOwnerOnlyForAnAdministrator()
        {
            string owner = await server.SignInNewUserAsync();
            string account = (string)await server.ExecuteScalarAsync($"SELECT Account FROM UserModel WHERE IdentityId = {await IdentityOfAsync(owner)}");
            int teamId = await TeamFolderAsync(owner, 7);
            int deleted = await TeamFolderAsync(owner, teamId), binned = await TeamFolderAsync(owner, teamId), dropped = await TeamFolderAsync(owner, teamId), byAdmin = await TeamFolderAsync(owner, teamId);
            await server.WebCoreAsync("WebClient", "DeleteFolderFiles", owner, ("folders", binned.ToString()));
            string other = await server.SignInNewUserAsync();
            string admin = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);

            foreach ((string fun, int folderId) in new[] { ("DissolveTeamDeleteFolderFiles", deleted), ("DissolveTeamClearRecycleBin1", binned), ("DropDissolvedFolderFiles", dropped) })
            {
                JsonElement refused = await server.WebCoreAsync("WebClient", fun, other, ("folders", folderId.ToString()), ("teamCreatName", account));
                Assert.Equal(5, refused.GetProperty("result").GetInt32());
            }
            Assert.Equal("0,1,0", Convert.ToString(await server.ExecuteScalarAsync($"SELECT GROUP_CONCAT(IsDeleted ORDER BY FolderId) FROM DmsFolder WHERE FolderId IN ({deleted}, {binned}, {dropped})")));
            Assert.Equal(0, (await server.WebCoreAsync("WebClient", "DissolveTeamDeleteFolderFiles", owner, ("folders", deleted.ToString()), ("teamCreatName", account))).GetProperty("result").GetInt32());
            Assert.Equal(0, (await server.WebCoreAsync("WebClient", "DropDissolvedFolderFiles", admin, ("folders", byAdmin.ToString()), ("teamCreatName", account))).GetProperty("result").GetInt32());
        }

        [Fact]
        public async Task DissolvedTeamMoveIsRefusedToAUserWithoutTheRightToMove()
        {
            string owner = await server.SignInNewUserAsync();
            int teamId = await TeamFolderAsync(owner, 7);
            int target = await TeamFolderAsync(owner, teamId), moved = await TeamFolderAsync(owner, teamId);
            string other = await server.SignInNewUserAsync();

            JsonElement refused = await server.WebCoreAsync("WebClient", "DissolveTeamMoveFolderFiles", other, ("folders", moved.ToString()), ("destFolderId", target.ToString()));
            Assert.Equal(5, refused.GetProperty("result").GetInt32());
            Assert.Equal(teamId, Convert.ToInt32(await server.ExecuteScalarAsync($"SELECT ParentFolderId FROM DmsFolder WHERE FolderId = {moved}")));
            JsonElement done = await server.WebCoreAsync("WebClient", "DissolveTeamMoveFolderFiles", owner, ("folders", moved.ToString()), ("destFolderId", target.ToString()));
            Assert.Equal(0, done.GetProperty("result").GetInt32());
            Assert.Equal(target, Convert.ToInt32(await server.ExecuteScalarAsync($"SELECT ParentFolderId FROM DmsFolder WHERE FolderId = {moved}")));
        }
    }
}
