using System.Net.Http;
using System.Text.Json;
using System.Threading.Tasks;
using Xunit;

namespace MelvoZa.Tests
{
    /// <summary>
    /// The calls of the security scan and backup engines, checked by address, account and licence.
    /// </summary>
    [Collection("server")]
    public class SecurityScanEngineTests
    {
        private readonly ServerFixture server;

        public SecurityScanEngineTests(ServerFixture server)
        {
            this.server = server;
        }

        [Fact]
        public async Task ScanCallsAreCheckedByAddressThenAccountThenLicence()
        {
            string token = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);
            await SetAsync("SecurityScanIPWhiteList", "10.0.0.9");
            await SetAsync("SecurityScanAccounts", "scanner");
            JsonElement address = await GetAsync($"/Api/FileSecurityScan/GetStatus?token={token}");

            await SetAsync("SecurityScanIPWhiteList", "10.0.0.9, 127.0.0.1");
            JsonElement noToken = await GetAsync("/Api/FileSecurityScan/GetStatus");
            JsonElement account = await GetAsync($"/Api/FileSecurityScan/GetStatus?token={token}");
            await SetAsync("SecurityScanAccounts", "scanner,admin");
            JsonElement licence = await GetAsync($"/Api/FileSecurityScan/ScanComplete?token={token}&fileid=1&engine=2");

            Assert.Equal("SecurityScanFileIPError", address.GetProperty("code").GetString());
            Assert.Equal("TokenInvalid", noToken.GetProperty("code").GetString());
            Assert.Equal("SecurityScanFileAccountError", account.GetProperty("code").GetString());
            Assert.Equal("FuseAntivirusLicenseError", licence.GetProperty("code").GetString());
        }

        [Fact]
        public async Task BackupResetRunsUncheckedWhileBackupCallsAreRefused()
        {
            string token = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);
            await SetAsync("FuseBackupIPWhitelist", "127.0.0.1");

            JsonElement reset = await GetAsync("/Api/FuseBankup/ResetFuseBackup");
            JsonElement complete = await GetAsync($"/Api/FuseBankup/Complete?token={token}&fileid=1");

            Assert.Equal(0, reset.GetProperty("result").GetInt32());
            Assert.Equal("5", complete.GetProperty("code").GetString());
        }

        private Task SetAsync(string name, string value)
        {
            return server.ExecuteAsync($"INSERT INTO DmsInstanceCfg (CfgName, CfgValue) VALUES ('{name}', '{value}') ON DUPLICATE KEY UPDATE CfgValue = '{value}'");
        }

        private async Task<JsonElement> GetAsync(string url)
        {
            HttpResponseMessage response = await server.Client.GetAsync(url);
            return JsonDocument.Parse(await response.Content.ReadAsStringAsync()).RootElement;
        }
    }
}
