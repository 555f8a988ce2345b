using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using Xunit;

namespace MelvoZa.Tests
{
    /// <summary>
    /// The message centre through MessagesManager: a message is listed unread, then read; deleted, it leaves;
    /// the messages users send each other; the announcements through AnnouncementManager.
    /// </summary>
    [Collection("server")]
    public class MessageTests
    {
        private readonly ServerFixture server;

        public MessageTests(ServerFixture server)
        {
            this.server = server;
        }

        [Fact]
        public async Task AMessageIsListedUnreadThenRead()
        {
            string token = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);
            await server.WebCoreAsync("MessagesManager", "SetMongoMessageRead", token, ("msgIds", ""));
            int msgId = (await server.WebCoreAsync("MessagesManager", "Send", token, ("userId", "2"), ("optUserId", "2"), ("type", "0"), ("title", "T"), ("content", "Read me"), ("url", ""))).GetProperty("result").GetInt32();

            JsonElement unread = await ListAsync(token, "GetMongoMsg", "0");
            Assert.Equal(new[] { msgId }, unread.GetProperty("messages").EnumerateArray().Select(m => m.GetProperty("messageId").GetInt32()).ToArray());
            Assert.Contains("Read me", unread.GetProperty("messages")[0].GetProperty("optContent").GetString());

            Assert.Equal(0, (await server.WebCoreAsync("MessagesManager", "SetMongoMessageRead", token, ("msgIds", msgId.ToString()))).GetProperty("result").GetInt32());
            Assert.Equal(0, (await ListAsync(token, "GetMongoMsg", "0")).GetProperty("totalCount").GetInt32());
            Assert.True((await ListAsync(token, "GetMessages1", "1")).GetProperty("messages").EnumerateArray().Any(m => m.GetProperty("messageId").GetInt32() == msgId));
        }

        [Fact]
        public async Task ADeletedMessageLeavesAndAnUnknownOneIsRefused()
        {
            string token = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);
            int msgId = (await server.WebCoreAsync("MessagesManager", "Send", token, ("userId", "2"), ("optUserId", "2"), ("type", "0"), ("title", "T"), ("content", "Delete me"), ("url", ""))).GetProperty("result").GetInt32();

            JsonElement deleted = await server.WebCoreAsync("MessagesManager", "DeleteMessage", token, ("msgIds", msgId.ToString()), ("readState", "-1"), ("pageNum", "1"), ("pageSize", "100"));
            Assert.Equal(0, deleted.GetProperty("result").GetInt32());
            Assert.DoesNotContain(deleted.GetProperty("messages").EnumerateArray(), m => m.GetProperty("messageId").GetInt32() == msgId);
            Assert.Equal(2, (await server.WebCoreAsync("MessagesManager", "DeleteMessage", token, ("msgIds", msgId.ToString()))).GetProperty("result").GetInt32());
            Assert.Equal(2, (await server.WebCoreAsync("MessagesManager", "SetMessageRead", token, ("msgIds", "999999"))).GetProperty("result").GetInt32());
        }

        [Fact]
        public async Task AnAnnouncementIsListedChangedAndDeletedAndOneWithoutTitleIsRefused()
        {
            string token = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);
            int ancId = (await server.WebCoreAsync("AnnouncementManager", "CreateAnnouncement", token, ("ancTitle", "Maintenance"), ("ancContent", "Saturday"))).GetProperty("ancId").GetInt32();

            Assert.Equal(2, (await server.WebCoreAsync("AnnouncementManager", "CreateAnnouncement", token, ("ancTitle", ""), ("ancContent", "x"))).GetProperty("result").GetInt32());
            Assert.Equal(0, (await server.WebCoreAsync("AnnouncementManager", "ChangeAnnouncement", token, ("ancId", ancId.ToString()), ("ancTitle", "Moved"), ("ancContent", "Sunday"))).GetProperty("result").GetInt32());
            JsonElement first = (await AnnouncementsAsync(token))[0];
            Assert.Equal(("Moved", "Sunday"), (first.GetProperty("ancTitle").GetString(), first.GetProperty("ancContent").GetString()));
            Assert.Equal(0, (await server.WebCoreAsync("AnnouncementManager", "DeleteAnnouncement", token, ("ancIds", ancId.ToString()))).GetProperty("result").GetInt32());
            Assert.DoesNotContain(await AnnouncementsAsync(token), a => a.GetProperty("id").GetInt32() == ancId);
        }

        [Fact]
        public async Task AMessageToAUserReachesItsInboxWithItsAttachmentAndOneWithoutTitleIsRefused()
        {
            string token = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);
            int fileId = (await server.UploadAsync(token, 1, "1_agenda" + System.Guid.NewGuid().ToString("N") + ".txt", System.Text.Encoding.UTF8.GetBytes("x"))).GetProperty("files")[0].GetProperty("fileId").GetInt32();
            string title = "Meeting " + System.Guid.NewGuid().ToString("N");

            Assert.Equal(0, (await SendAsync(token, title, $"{fileId};1")).GetProperty("result").GetInt32());
            Assert.Equal(2, (await SendAsync(token, "", "")).GetProperty("result").GetInt32());
            JsonElement inbox = await server.WebCoreAsync("MessagesManager", "GetUserInceptMessage", token, ("pageSize", "100"), ("pageNum", "1"));
            JsonElement received = inbox.GetProperty("inceptMsgList").EnumerateArray().Single(m => m.GetProperty("msgTitle").GetString() == title);
            Assert.Equal(fileId, received.GetProperty("msgAttachFiles")[0].GetProperty("id").GetInt32());
            JsonElement sent = await server.WebCoreAsync("MessagesManager", "GetUserMessageListSended", token, ("pageSize", "100"), ("pageNum", "1"), ("title", title));
            Assert.Equal(1, sent.GetProperty("sendMsgList").GetArrayLength());

            string inceptId = received.GetProperty("msgId").GetInt32().ToString();
            Assert.Equal(0, (await server.WebCoreAsync("MessagesManager", "SetMessageForReaded", token, ("inceptMsgId", inceptId))).GetProperty("result").GetInt32());
            await server.WebCoreAsync("MessagesManager", "DeleteInceptedMessage", token, ("inceptMsgIds", inceptId));
            Assert.Equal(2, (await server.WebCoreAsync("MessagesManager", "SetMessageForReaded", token, ("inceptMsgId", inceptId))).GetProperty("result").GetInt32());
        }

        [Fact]
        public async Task AFileSentAsASecuredPackageTellsItsCreatorUntilWhenAndAMissingFileIsRefused()
        {
            string token = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);
            int fileId = (await server.UploadAsync(token, 1, "sec" + System.Guid.NewGuid().ToString("N") + ".txt", System.Text.Encoding.UTF8.GetBytes("x"))).GetProperty("files")[0].GetProperty("fileId").GetInt32();

            Assert.Equal(0, (await server.WebCoreAsync("MessagesManager", "SendFileSecPublishMessage", token, ("fileId", fileId.ToString()), ("isExpiredAt", "true"), ("expiredAt", "2030-01-31"))).GetProperty("result").GetInt32());
            Assert.NotEqual(0, (await server.WebCoreAsync("MessagesManager", "SendFileSecPublishMessage", token, ("fileId", "99999999"), ("isExpiredAt", "false"), ("expiredAt", ""))).GetProperty("result").GetInt32());
            JsonElement message = (await ListAsync(token, "GetMongoMsg", "0")).GetProperty("messages").EnumerateArray().Single(m => m.GetProperty("optSourceId").GetInt32() == fileId);
            Assert.Contains("2030-01-31", message.GetProperty("optContent").GetString());
        }

        private Task<JsonElement> SendAsync(string token, string title, string attachFiles)
        {
            return server.WebCoreAsync("MessagesManager", "SendMessage", token, ("msgTitle", title), ("msgContent", "At ten"), ("inceptManType", "1"), ("inceptMan", "2"), ("isUrgent", "false"), ("attachFiles", attachFiles));
        }

        private async Task<JsonElement[]> AnnouncementsAsync(string token)
        {
            JsonElement list = await server.WebCoreAsync("AnnouncementManager", "GetAllAnnouncement", token, ("pageNum", "1"), ("pageSize", "100"));
            return list.GetProperty("announcement").EnumerateArray().ToArray();
        }

        private Task<JsonElement> ListAsync(string token, string fun, string readState)
        {
            return server.WebCoreAsync("MessagesManager", fun, token, ("readState", readState), ("msgType", "0"), ("pageNum", "1"), ("pageSize", "100"));
        }
    }
}
