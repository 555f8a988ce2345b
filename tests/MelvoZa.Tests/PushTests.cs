using System;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using Xunit;

namespace MelvoZa.Tests
{
    /// <summary>
    /// A message pushed to a user's Android device (PushMsgManager) reaches the push service, here the GeTui
    /// stand-in, signed in and with the message's text.
    /// </summary>
    [Collection("server")]
    public class PushTests
    {
        private readonly ServerFixture server;

        public PushTests(ServerFixture server)
        {
            this.server = server;
        }

        [Fact]
        public async Task APictureMessageReachesTheUsersAndroidDeviceAndOneWithoutPictureIsRefused()
        {
            string token = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);
            string device = "cid-" + Guid.NewGuid().ToString("N");
            string userId = (string)await server.ExecuteScalarAsync($"select ID from UserModel where Account = '{ServerFixture.AdminAccount}'");
            await server.ExecuteAsync($"delete from OrgMetadataModel where ObjectId = '{userId}' and MetadataType = 2; insert into OrgMetadataModel (ObjectId, MetadataType, Value) values ('{userId}', 2, '{{\"MobileDeviceId\":{{\"DeviceId\":\"{device}\",\"Type\":1}}}}')");

            Assert.Equal(-1000, (await SendAsync(token, "")).GetProperty("result").GetInt32());
            Assert.Equal(0, (await SendAsync(token, "http://127.0.0.1/p.png")).GetProperty("result").GetInt32());

            JsonElement push = Directory.GetFiles(server.PushFolder, "*.json").Select(f => JsonDocument.Parse(File.ReadAllText(f)).RootElement).Single(p => p.GetProperty("cid").GetString() == device);
            Assert.Equal("Quarterly report", push.GetProperty("push_info").GetProperty("aps").GetProperty("body").GetString());
            Assert.Contains("New report", push.GetProperty("transmission").GetProperty("transmission_content").GetString());
        }

        private Task<JsonElement> SendAsync(string token, string picUrl)
        {
            return server.WebCoreAsync("PushMsgManager", "SendPicTextMsg", token, ("ToUsers", ServerFixture.AdminAccount), ("AppID", "docs"), ("Alert", "New report"),
                ("Title", "Report"), ("Description", "Quarterly report"), ("PicUrl", picUrl));
        }
    }
}
