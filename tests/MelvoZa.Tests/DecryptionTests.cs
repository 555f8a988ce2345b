using System.Text.Json;
using System.Threading.Tasks;
using Xunit;

namespace MelvoZa.Tests
{
    /// <summary>
    /// M6: file decryption, as the security settings turn it on.
    /// </summary>
    [Collection("server")]
    public class DecryptionTests
    {
        private readonly ServerFixture server;

        public DecryptionTests(ServerFixture server)
        {
            this.server = server;
        }

        [Fact]
        public async Task TurningEncryptionOnAsksWhetherDecryptionIsEnabled()
        {
            string token = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);

            JsonElement on = await server.WebCoreAsync("SystemManager", "UpdateSecuritySetting", token, ("encryptpolicy", "1"));
            JsonElement off = await server.WebCoreAsync("SystemManager", "UpdateSecuritySetting", token, ("encryptpolicy", "0"));

            Assert.Equal(0, on.GetProperty("result").GetInt32());
            Assert.Equal(0, off.GetProperty("result").GetInt32());
            Assert.Contains("验证结果:True", server.ServerOutput);
        }
    }
}
