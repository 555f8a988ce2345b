using System;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using Xunit;

namespace MelvoZa.Tests
{
    /// <summary>
    /// The client versions released and their upgrading strategies (VersionManager).
    /// </summary>
    [Collection("server")]
    public class ClientUpgradeTests
    {
        private readonly ServerFixture server;

        public ClientUpgradeTests(ServerFixture server)
        {
            this.server = server;
        }

        [Fact]
        public async Task StrategyOfAReleasedVersionIsListedChangedAndDeleted()
        {
            string token = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);
            string remarks = "strategy " + Guid.NewGuid().ToString("N");
            await CallAsync(token, "AddUpdatedVersion", ("productType", "2"), ("versionNumber", "9.8.7"), ("remarks", "released"));
            Assert.Equal(0, (await CallAsync(token, "AddUpgradingStrategy", ("distributionType", "2"), ("strategyType", "2"), ("strategContent", ""), ("remarks", remarks), ("level", "1"))).GetProperty("result").GetInt32());

            JsonElement strategy = await FindAsync(token, remarks);
            Assert.Equal("9.8.7", strategy.GetProperty("Version").GetString());
            string id = strategy.GetProperty("Strategyid").GetString();
            await CallAsync(token, "UpdateUpgradingStrategy", ("strategyId", id), ("distributionType", "2"), ("strategyType", "2"), ("strategContent", ""), ("remarks", remarks), ("level", "5"));
            Assert.Equal(5, (await FindAsync(token, remarks)).GetProperty("Level").GetInt32());

            Assert.Equal(0, (await CallAsync(token, "DeleteUpgradingStrategyById", ("strategyId", id))).GetProperty("result").GetInt32());
            Assert.Equal(1, (await CallAsync(token, "DeleteUpgradingStrategyById", ("strategyId", id))).GetProperty("result").GetInt32());
            JsonElement versions = await CallAsync(token, "GetCurerentUpdateVersion", ("pageNum", "1"), ("pageSize", "50"), ("proType", "2"));
            Assert.Contains(versions.GetProperty("updatedVersionList").EnumerateArray(), v => v.GetProperty("VersionNumber").GetString() == "9.8.7");
        }

        [Fact]
        public async Task InstallationsOfAStrategyAreFoundByStateAndAccount()
        {
            string token = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);
            string strategy = Guid.NewGuid().ToString("N");
            await server.ExecuteAsync($"insert into Dms_installationLog (Installid, Strategyid, ProductType, User_account, IpAddress, UpdateTime, UpdateState, Remarks) values ('{Guid.NewGuid():N}', '{strategy}', 1, 'alice', '10.1.1.1', now(), 1, '')");
            await server.ExecuteAsync($"insert into Dms_installationLog (Installid, Strategyid, ProductType, User_account, IpAddress, UpdateTime, UpdateState, Remarks) values ('{Guid.NewGuid():N}', '{strategy}', 1, 'bob', '10.1.1.2', now(), 0, '')");

            JsonElement done = await LogsAsync(token, strategy, "1", "");
            JsonElement bob = await LogsAsync(token, strategy, "", "bob");

            Assert.Equal("alice", done.GetProperty("InstallationlogList").EnumerateArray().Single().GetProperty("User_account").GetString());
            Assert.Equal(1, bob.GetProperty("totalCount").GetInt32());
        }

        [Fact]
        public async Task AllVersionsCarryTheImageOfTheQrCodeVersion()
        {
            string token = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);
            string fileName = Guid.NewGuid().ToString("N") + ".png";
            string folder = System.IO.Path.Combine(server.ServerFolder, "wwwroot", "external", "QRcode");
            System.IO.Directory.CreateDirectory(folder);
            await System.IO.File.WriteAllBytesAsync(System.IO.Path.Combine(folder, fileName), new byte[] { 137, 80, 78, 71 });
            await server.ExecuteAsync($"insert into DmsUpdatedVersion (VersionId, ClientType, VersionNumber, ReleaseTime, Remarks, FileName) values ('{Guid.NewGuid():N}', 5, '3.2.1', now(), '', '{fileName}')");

            JsonElement all = await CallAsync(token, "GetAllUpadateVersion");

            Assert.Equal(0, all.GetProperty("result5").GetInt32());
            Assert.Equal("3.2.1", all.GetProperty("UpdatedVersionCode").GetProperty("VersionNumber").GetString());
            Assert.Equal("data:image/png;base64,iVBORw==", all.GetProperty("Image").GetString());
        }

        private Task<JsonElement> LogsAsync(string token, string strategy, string state, string account)
        {
            return CallAsync(token, "GetInstallationlogByStrategyId", ("startegyId", strategy), ("pageNum", "1"), ("pageSize", "10"), ("IpAddress", ""), ("VdType", "1"),
                ("UpdateState", state), ("User_account", account), ("optTimeStart", DateTime.Today.ToString("yyyy-MM-dd")), ("optTimeEnd", DateTime.Today.AddDays(1).ToString("yyyy-MM-dd")), ("Version", ""));
        }

        private async Task<JsonElement> FindAsync(string token, string remarks)
        {
            JsonElement list = await CallAsync(token, "GetAllUpgradingStrategy", ("pageNum", "1"), ("pageSize", "50"), ("strategyType", "2"));
            return list.GetProperty("upgradingStrategyList").EnumerateArray().Single(s => s.GetProperty("Remarks").GetString() == remarks);
        }

        private Task<JsonElement> CallAsync(string token, string fun, params (string Name, string Value)[] fields)
        {
            return server.WebCoreAsync("VersionManager", fun, token, fields);
        }
    }
}
