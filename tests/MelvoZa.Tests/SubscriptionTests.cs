using System;
using System.Linq;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using Xunit;

namespace MelvoZa.Tests
{
    /// <summary>
    /// A file uploaded into a subscribed folder becomes a message to the subscriber (unread, then read).
    /// </summary>
    [Collection("server")]
    public class SubscriptionTests
    {
        private readonly ServerFixture server;

        public SubscriptionTests(ServerFixture server)
        {
            this.server = server;
        }

        [Fact]
        public async Task AnUploadIntoASubscribedFolderIsAnUnreadMessageThenRead()
        {
            string token = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);
            int folderId = await CreateFolderAsync(token, 1);
            Assert.Equal(0, (await SubscribeAsync(token, folderId, "false", "false")).GetProperty("result").GetInt32());
            await server.WebCoreAsync("MessagesManager", "SetMongoMessageRead", token, ("msgIds", ""));

            await server.UploadAsync(token, folderId, "report.txt", Encoding.UTF8.GetBytes("x"));

            JsonElement[] unread = await UnreadAsync(token);
            Assert.Equal(("report.txt", 2048, 301), (unread.Single().GetProperty("optSourceName").GetString(), unread[0].GetProperty("msgType").GetInt32(), unread[0].GetProperty("optType").GetInt32()));
            await server.WebCoreAsync("MessagesManager", "SetMongoMessageRead", token, ("msgIds", unread[0].GetProperty("messageId").GetInt32().ToString()));
            Assert.Empty(await UnreadAsync(token));
        }

        [Fact]
        public async Task NoMessageComesFromASubfolderWithoutRecursionARefusalOrARemovedSubscription()
        {
            string token = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);
            int parent = await CreateFolderAsync(token, 1);
            int child = await CreateFolderAsync(token, parent);
            int refused = await CreateFolderAsync(token, 1);
            int removed = await CreateFolderAsync(token, 1);
            await SubscribeAsync(token, parent, "false", "false");
            await SubscribeAsync(token, refused, "false", "true");
            int subId = (await SubscribeAsync(token, removed, "false", "false")).GetProperty("folderSubscription").GetProperty("subId").GetInt32();
            Assert.Equal(0, (await server.WebCoreAsync("SubscriptionManager", "RemoveSubscription", token, ("strSubscriptId", subId.ToString()))).GetProperty("result").GetInt32());
            Assert.Equal(2, (await server.WebCoreAsync("FolderSubscriptionManager", "SaveAddFolderSubscriptionAndMember", token, ("folderId", "99999"), ("operationTypes", "301"), ("isRefuse", "false"))).GetProperty("result").GetInt32());
            await server.WebCoreAsync("MessagesManager", "SetMongoMessageRead", token, ("msgIds", ""));

            foreach (int folderId in new[] { child, refused, removed })
            {
                await server.UploadAsync(token, folderId, "quiet.txt", Encoding.UTF8.GetBytes("x"));
            }

            Assert.Empty(await UnreadAsync(token));
        }

        private async Task<int> CreateFolderAsync(string token, int parentFolderId)
        {
            JsonElement created = await server.WebCoreAsync("WebClient", "CreateFolder", token, ("parentFolderId", parentFolderId.ToString()), ("name", "Sub " + Guid.NewGuid().ToString("N")));
            return created.GetProperty("folder").GetProperty("id").GetInt32();
        }

        private Task<JsonElement> SubscribeAsync(string token, int folderId, string recursive, string refuse)
        {
            return server.WebCoreAsync("FolderSubscriptionManager", "SaveAddFolderSubscriptionAndMember", token, ("folderId", folderId.ToString()),
                ("subRecursive", recursive), ("subNotifyType", "0"), ("operationTypes", "301"), ("isRefuse", refuse));
        }

        private async Task<JsonElement[]> UnreadAsync(string token)
        {
            JsonElement list = await server.WebCoreAsync("MessagesManager", "GetMongoMsg", token, ("readState", "0"), ("msgType", "0"), ("pageNum", "1"), ("pageSize", "100"));
            return list.GetProperty("messages").EnumerateArray().ToArray();
        }
    }
}
