using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using Xunit;

namespace MelvoZa.Tests
{
    /// <summary>
    /// The sync client strategies of the sync handler: saved with their settings, listed with the names of their
    /// members, changed and deleted.
    /// </summary>
    [Collection("server")]
    public class SyncManagerTests
    {
        private readonly ServerFixture server;

        public SyncManagerTests(ServerFixture server)
        {
            this.server = server;
        }

        [Fact]
        public async Task StrategyIsSavedListedWithItsSettingsChangedAndDeleted()
        {
            string token = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);
            Assert.Equal(0, (await server.WebCoreAsync("SyncManager", "SaveSync", token, ("isAdd", "0"), ("Name", "Client docs"), ("ServerFolderId", "1"), ("shareMember", "2,1"), ("CTS", "true"), ("STC", "true"), ("CTSFileDelete", "true"), ("Hours", "1"), ("Minute", "30"))).GetProperty("result").GetInt32());
            JsonElement saved = (await server.WebCoreAsync("SyncManager", "LoadSyncByCondition", token)).GetProperty("Sync").EnumerateArray().Single(s => s.GetProperty("Name").GetString() == "Client docs");
            Assert.Equal("admin:2:1;", saved.GetProperty("shareNameMember").GetString());
            Assert.True(saved.GetProperty("CTSFileDelete").GetBoolean());
            Assert.Equal(30, saved.GetProperty("Minute").GetInt32());
            string id = saved.GetProperty("Id").GetInt32().ToString();

            Assert.Equal(0, (await server.WebCoreAsync("SyncManager", "SaveSync", token, ("isAdd", "1"), ("Id", id), ("Name", "Client docs 2"), ("ServerFolderId", "1"), ("shareMember", "2,1"), ("Hours", "2"), ("Minute", "0"))).GetProperty("result").GetInt32());
            Assert.Contains((await server.WebCoreAsync("SyncManager", "LoadSyncByCondition", token)).GetProperty("Sync").EnumerateArray(), s => s.GetProperty("Name").GetString() == "Client docs 2" && s.GetProperty("Hours").GetInt32() == 2);
            Assert.Equal(0, (await server.WebCoreAsync("SyncManager", "DeleteSync", token, ("Id", id))).GetProperty("result").GetInt32());
            Assert.Equal(1, (await server.WebCoreAsync("SyncManager", "DeleteSync", token, ("Id", id))).GetProperty("result").GetInt32());

            await server.WebCoreAsync("SyncManager", "SaveSync", token, ("isAdd", "0"), ("Name", "Client docs 3"), ("ServerFolderId", "1"), ("shareMember", "2,1;"), ("Hours", "1"), ("Minute", "30"));
            JsonElement trailing = (await server.WebCoreAsync("SyncManager", "LoadSyncByCondition", token)).GetProperty("Sync").EnumerateArray().Single(s => s.GetProperty("Name").GetString() == "Client docs 3");
            Assert.Equal("admin:2:1;", trailing.GetProperty("shareNameMember").GetString());
            await server.WebCoreAsync("SyncManager", "DeleteSync", token, ("Id", trailing.GetProperty("Id").GetInt32().ToString()));
        }
    }
}
