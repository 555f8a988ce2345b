using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text.Json;
using System.Threading.Tasks;
using Xunit;

namespace MelvoZa.Tests
{
    /// <summary>
    /// The IP limits of folders and of sign-in, and the isolation area that scan results fill.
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
        public async Task SignInFromAnAddressTheLoginStrategyExcludesIsRefusedUntilTheRuleIsRemoved()
        {
            string token = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);
            string refused, denied, passes;
            int duration;
            try
            {
                await SetLoginIpFilterAsync(token, "10.0.0.0/8", "");
                refused = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);
                await SetLoginIpFilterAsync(token, "", "127.0.0.1-127.0.0.9");
                denied = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);
                await SetLoginIpFilterAsync(token, null, null, 45);
                var read = new HttpRequestMessage(HttpMethod.Get, "/Admin/Setup/GetLoginStrategy") { Headers = { { "Cookie", "token=" + token } } };
                duration = JsonDocument.Parse(await (await server.Client.SendAsync(read)).Content.ReadAsStringAsync()).RootElement.GetProperty("sessionDuration").GetInt32();
            }
            finally
            {
                await SetLoginIpFilterAsync(token, null, null);
            }
            passes = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);

            Assert.Equal("Sign-in from this address is denied.", refused);
            Assert.Equal("Sign-in from this address is denied.", denied);
            Assert.Equal(45, duration);
            Assert.Matches("^[0-9a-f]{32}$", passes);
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

        /// <summary>
        /// Sets the login strategy's IP filter (and session duration) as the administration page does
        /// (Admin/Setup/SetLoginStrategy); with no ranges it turns the filter off.
        /// </summary>
        private async Task SetLoginIpFilterAsync(string token, string allowIpRange, string denyIpRange, int sessionDuration = 0)
        {
            string json = JsonSerializer.Serialize(new { enableIpFilter = allowIpRange != null, allowIpRange, denyIpRange, sessionDuration });
            var request = new HttpRequestMessage(HttpMethod.Post, "/Admin/Setup/SetLoginStrategy")
            {
                Content = new FormUrlEncodedContent(new[] { new KeyValuePair<string, string>("json", json) })
            };
            request.Headers.Add("Cookie", "token=" + token);
            (await server.Client.SendAsync(request)).EnsureSuccessStatusCode();
        }

        private async Task<int[]> IsolatedFileIdsAsync(string token)
        {
            JsonElement files = await WebCore.PostAsync(server, token, "module", "IsolatedManager", "fun", "GetIsolatdFiles", "pageNumber", "1", "pageSize", "100", "sortField", "FileCheckTime", "sortOrder", "desc");
            return files.GetProperty("files").EnumerateArray().Select(f => f.GetProperty("FileId").GetInt32()).ToArray();
        }
    }
}
