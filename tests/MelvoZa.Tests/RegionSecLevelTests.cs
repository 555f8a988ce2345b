using System;
using System.Text.Json;
using System.Threading.Tasks;
using Xunit;

namespace MelvoZa.Tests
{
    /// <summary>
    /// The main region answers a branch region's security-level lookup (RegionApi.GetSecLevel, for the preview
    /// watermark's /basic{FileSecurityLevel}) as the branch sends it.
    /// </summary>
    [Collection("server")]
    public class RegionSecLevelTests
    {
        private readonly ServerFixture server;

        public RegionSecLevelTests(ServerFixture server)
        {
            this.server = server;
        }

        [Fact]
        public async Task TheMainSiteAnswersABranchSitesSecurityLevelLookup()
        {
            string token = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);
            string name = "Secret " + Guid.NewGuid().ToString("N").Substring(0, 8);
            string level = (await server.WebCoreAsync("WebClient", "CreateSecLevel", token, ("secLevelName", name), ("secLevelDegree", "4"))).GetProperty("secLevelId").GetInt32().ToString();

            JsonElement found = await server.WebCoreAsync("WebClient", "GetSecLevelById", token, ("securityLevelId", level));
            JsonElement missing = await server.WebCoreAsync("WebClient", "GetSecLevelById", token, ("securityLevelId", "999999"));

            Assert.Equal(0, found.GetProperty("result").GetInt32());
            Assert.Equal(name, found.GetProperty("secLevel").GetProperty("SecLevelName").GetString());
            Assert.NotEqual(0, missing.GetProperty("result").GetInt32());
            Assert.Equal(JsonValueKind.Null, missing.GetProperty("secLevel").ValueKind);
        }
    }
}
