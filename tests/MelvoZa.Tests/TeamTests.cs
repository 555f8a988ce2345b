using System;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using Xunit;

namespace MelvoZa.Tests
{
    /// <summary>
    /// D1: team folders: a folder made in the teams' top folder is a team of its creator; its members see it in
    /// their team lists, counted with its owner.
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

        [Fact]
        public async Task TeamMadeInTheTeamsFolderIsSeenByItsMembersOnly()
        {
            string owner = await server.SignInNewUserAsync();
            string name = "Team " + Guid.NewGuid().ToString("N");
            JsonElement created = await server.WebCoreAsync("WebClient", "CreateFolder", owner, ("name", name), ("parentFolderId", "7"), ("remark", "ours"));
            Assert.Equal(0, created.GetProperty("result").GetInt32());
            int teamId = created.GetProperty("teamId").GetInt32();
            Assert.Equal(created.GetProperty("folder").GetProperty("id").GetInt32(), teamId);

            string member = await server.SignInNewUserAsync();
            Assert.DoesNotContain(await TeamsAsync(member, "GetMyTeamChildren"), t => t.GetProperty("teamId").GetInt32() == teamId);
            int memberId = Convert.ToInt32(await server.ExecuteScalarAsync($"SELECT UserIdentityId FROM SignedInUserModel WHERE Token = '{member}'"));
            await server.ExecuteAsync($"INSERT INTO DmsTeamUser (TeamId, UserId, UserType, UserStatus, JoinTime) VALUES ({teamId}, {memberId}, 3, 1, NOW())");

            JsonElement seen = (await TeamsAsync(member, "GetTeamChildren")).Single(t => t.GetProperty("teamId").GetInt32() == teamId);
            Assert.Equal(name, seen.GetProperty("teamName").GetString());
            Assert.Equal("ours", seen.GetProperty("teamRemark").GetString());
            Assert.Equal(2, seen.GetProperty("teamUserCount").GetInt32());
            Assert.Equal(3, seen.GetProperty("currentTeamUserType").GetInt32());
            Assert.Contains(await TeamsAsync(member, "GetMyTeamChildren"), t => t.GetProperty("teamId").GetInt32() == teamId);
            JsonElement tree = await server.WebCoreAsync("WebClient", "LoadChildren", member, ("fId", "7"), ("loadType", "2"));
            Assert.Contains(tree.GetProperty("folders").EnumerateArray(), f => f.GetProperty("id").GetInt32() == teamId && f.GetProperty("name").GetString() == name);
            JsonElement own = (await TeamsAsync(owner, "GetTeamChildren")).Single(t => t.GetProperty("teamId").GetInt32() == teamId);
            Assert.Equal(1, own.GetProperty("currentTeamUserType").GetInt32());
        }
    }
}
