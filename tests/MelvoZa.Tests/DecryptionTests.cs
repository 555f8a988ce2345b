using System.Text.Json;
using System.Threading.Tasks;
using Xunit;

namespace MelvoZa.Tests
{
    /// <summary>
    /// File decryption, as the security settings turn it on.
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

        [Fact]
        public async Task ADecryptionRecordHasItsStatusUpdatedAndReadBack()
        {
            string token = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);
            // The record the preview writes when the decryption engine finds the version encrypted.
            await server.ExecuteAsync("INSERT INTO DmsFileDecrypt (FileVerId, FileName, RegionId, StorageId, DecryptState, DecStartTime) VALUES (990001, 'secret.docx', 1, 0, 5100, NOW())");

            JsonElement updated = await server.WebCoreAsync("DecryptManager", "UpdateDecryptStatus", token, ("fileVerId", "990001"), ("decryptIP", "127.0.0.1"), ("status", "5200"), ("storagePath", "decrypt/990001.docx"), ("decError", ""));
            JsonElement missing = await server.WebCoreAsync("DecryptManager", "UpdateDecryptStatus", token, ("fileVerId", "990002"), ("status", "5200"));
            JsonElement status = await server.WebCoreAsync("DecryptManager", "GetDecryptStatus", token, ("fileVerId", "990001"));

            Assert.Equal(0, updated.GetProperty("data").GetInt32());
            Assert.Equal(1, missing.GetProperty("data").GetInt32());
            Assert.Equal(5200, status.GetProperty("data").GetInt32());
        }
    }
}
