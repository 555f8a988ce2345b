using System;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using Xunit;

namespace MelvoZa.Tests
{
    /// <summary>
    /// The process strategies of folders.
    /// </summary>
    [Collection("server")]
    public class WorkFlowTests
    {
        private readonly ServerFixture server;

        public WorkFlowTests(ServerFixture server)
        {
            this.server = server;
        }

        [Fact]
        public async Task ProcessStrategiesOfAFolderAreSavedAndReadBack()
        {
            string token = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);
            int folder = await CreateFolderAsync(token, 1);

            JsonElement saved = await SetAsync(token, folder, "true,false", "release-1,null", "1,2", "http://flow.example/release,null", "1");
            JsonElement read = await server.WebCoreAsync("WebClient", "GetProcessStrategyByKey", token, ("entryId", folder.ToString()), ("entryType", "1"));

            Assert.Equal(0, saved.GetProperty("result").GetInt32());
            Assert.Equal("1", read.GetProperty("outwardModel").GetString());
            JsonElement release = read.GetProperty("processStrategy").EnumerateArray().Single(s => s.GetProperty("procType").GetInt32() == 1);
            Assert.True(release.GetProperty("enabled").GetBoolean());
            Assert.Equal("release-1", release.GetProperty("procId").GetString());
            Assert.Equal("http://flow.example/release", release.GetProperty("stgProcAddress").GetString());
            Assert.Equal(2, read.GetProperty("processStrategy").GetArrayLength());
        }

        [Fact]
        public async Task SavingAgainReplacesThatProcessTypeAndASubfolderTakesItsParents()
        {
            string token = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);
            int parent = await CreateFolderAsync(token, 1);
            int child = await CreateFolderAsync(token, parent);
            await SetAsync(token, parent, "true", "release-1", "1", "null", "0");

            await SetAsync(token, parent, "false", "release-2", "1", "null", "0");
            JsonElement childs = await server.WebCoreAsync("WebClient", "GetProcessStrategyByKey", token, ("entryId", child.ToString()), ("entryType", "1"));
            JsonElement none = await server.WebCoreAsync("WebClient", "GetProcessStrategyByKey", token, ("entryId", (await CreateFolderAsync(token, 1)).ToString()), ("entryType", "1"));

            JsonElement inherited = childs.GetProperty("processStrategy").EnumerateArray().Single();
            Assert.Equal(parent, inherited.GetProperty("entryId").GetInt32());
            Assert.Equal("release-2", inherited.GetProperty("procId").GetString());
            Assert.False(inherited.GetProperty("enabled").GetBoolean());
            Assert.False(none.TryGetProperty("processStrategy", out _));
            Assert.Equal(1, none.GetProperty("result").GetInt32());
        }

        private Task<JsonElement> SetAsync(string token, int folder, string enabled, string procIds, string procTypes, string addresses, string outwardModel)
        {
            return server.WebCoreAsync("WebClient", "SetProcessStrategy", token, ("entryId", folder.ToString()), ("entryType", "1"), ("strEnabled", enabled),
                ("strProcId", procIds), ("strProcType", procTypes), ("stgProcAddress", addresses), ("outwardModel", outwardModel));
        }

        private async Task<int> CreateFolderAsync(string token, int parentFolderId)
        {
            JsonElement created = await server.WebCoreAsync("WebClient", "CreateFolder", token, ("parentFolderId", parentFolderId.ToString()), ("name", "Flow " + Guid.NewGuid().ToString("N")));
            return created.GetProperty("folder").GetProperty("id").GetInt32();
        }
    }
}
