using System;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using Xunit;

namespace MelvoZa.Tests
{
    /// <summary>
    /// M4: the IP limits of folders and the isolation area that scan results fill.
    /// </summary>
    [Collection("server")]
    public class IsolationTests
    {
        private readonly ServerFixture server;

        public IsolationTests(ServerFixture server)
        {
            this.server = server;
        }

        [Fact]
        public async Task FolderIpLimitIsSetReplacedAndDeletedOnce()
        {
            string token = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);

            await WebCore.PostAsync(server, token, "module", "WebClient", "fun", "SetFolderIPLimit", "folderId", "6", "IPLimit", "10.0.0.1");
            await WebCore.PostAsync(server, token, "module", "WebClient", "fun", "SetFolderIPLimit", "folderId", "6", "IPLimit", "192.168.1.0-192.168.1.255");
            JsonElement limits = await WebCore.PostAsync(server, token, "module", "WebClient", "fun", "GetFolderIPLimit", "folderId", "6");
            JsonElement deleted = await WebCore.PostAsync(server, token, "module", "WebClient", "fun", "DeleteFolderIPLimit", "folderId", "6");
            JsonElement again = await WebCore.PostAsync(server, token, "module", "WebClient", "fun", "DeleteFolderIPLimit", "folderId", "6");

            Assert.Equal("192.168.1.0-192.168.1.255", limits.GetProperty("folderIPLimits").EnumerateArray().Single().GetProperty("IPLimit").GetString());
            Assert.Equal(0, deleted.GetProperty("result").GetInt32());
            Assert.Equal(1, again.GetProperty("result").GetInt32());
        }

        [Fact]
        public async Task InfectedFileIsIsolatedUntilRestored()
        {
            string token = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);
            int infected = await UploadAsync(server, token);
            int clean = await UploadAsync(server, token);

            JsonElement posted = await WebCore.PostAsync(server, token, "module", "IsolatedManager", "fun", "PostAntivirusResult", "antivirusResult",
                "[{\"FileId\":" + infected + ",\"Status\":1,\"Reason\":\"Eicar-Test-Signature\"},{\"FileId\":" + clean + ",\"Status\":0}]");
            int[] isolated = await IsolatedFileIdsAsync(token);
            JsonElement restoreClean = await WebCore.PostAsync(server, token, "module", "IsolatedManager", "fun", "RestoreIsolatedFiles", "fileIds", clean.ToString());
            JsonElement restored = await WebCore.PostAsync(server, token, "module", "IsolatedManager", "fun", "RestoreIsolatedFiles", "fileIds", infected.ToString());

            Assert.Equal(0, posted.GetProperty("result").GetInt32());
            Assert.Contains(infected, isolated);
            Assert.DoesNotContain(clean, isolated);
            Assert.Equal(1, restoreClean.GetProperty("result").GetInt32());
            Assert.Equal(0, restored.GetProperty("result").GetInt32());
            Assert.DoesNotContain(infected, await IsolatedFileIdsAsync(token));
        }

        internal static async Task<int> UploadAsync(ServerFixture server, string token)
        {
            JsonElement uploaded = await server.UploadAsync(token, 1, Guid.NewGuid().ToString("N") + ".txt", System.Text.Encoding.UTF8.GetBytes("scanned"));
            return uploaded.GetProperty("files")[0].GetProperty("fileId").GetInt32();
        }

        private async Task<int[]> IsolatedFileIdsAsync(string token)
        {
            JsonElement files = await WebCore.PostAsync(server, token, "module", "IsolatedManager", "fun", "GetIsolatdFiles", "pageNumber", "1", "pageSize", "100", "sortField", "FileCheckTime", "sortOrder", "desc");
            return files.GetProperty("files").EnumerateArray().Select(f => f.GetProperty("FileId").GetInt32()).ToArray();
        }
    }
}
