using System.Text.Json;
using System.Threading.Tasks;
using Xunit;

namespace MelvoZa.Tests
{
    /// <summary>
    /// The licence as the program reads it: no key exists, so it stays unverified.
    /// </summary>
    [Collection("server")]
    public class LicenseTests
    {
        private readonly ServerFixture server;

        public LicenseTests(ServerFixture server)
        {
            this.server = server;
        }

        [Fact]
        public async Task LicenceIsUnverifiedAndEnablesNoModule()
        {
            string token = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);

            JsonElement info = await WebCore.PostAsync(server, token, "module", "SystemManager", "fun", "GetLicenseInfo");
            JsonElement workflow = await WebCore.PostAsync(server, token, "module", "SystemManager", "fun", "IsModuleEnable", "moduleName", "Workflow");

            Assert.False(info.GetProperty("License").GetProperty("VerifiedOk").GetBoolean());
            Assert.False(workflow.GetProperty("isEnable").GetBoolean());
        }

        [Fact]
        public async Task ActivationIsRefused()
        {
            string token = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);

            JsonElement activated = await WebCore.PostAsync(server, token, "module", "LicenseManager", "fun", "ActivateLicense", "license", "ABCD-1234");

            Assert.Equal("InvalidSn", activated.GetProperty("result").GetString());
        }
    }
}
