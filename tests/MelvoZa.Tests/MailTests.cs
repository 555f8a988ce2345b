using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using MimeKit;
using Xunit;

namespace MelvoZa.Tests
{
    /// <summary>
    /// Files go out by mail (FileEmailManager) through the mail server of the settings, here the mail stand-in;
    /// MailController lists the process mail templates.
    /// </summary>
    [Collection("server")]
    public class MailTests
    {
        private readonly ServerFixture server;

        public MailTests(ServerFixture server)
        {
            this.server = server;
        }

        [Fact]
        public async Task AFileSentByMailReachesTheMailServerAsAnAttachmentWithTheTemplateFilledIn()
        {
            string token = await UseMailStandInAsync();
            string language = (await server.WebCoreAsync("SystemManager", "GetInstanceConfig", token)).GetProperty("config").GetProperty("language").GetString();
            await server.WebCoreAsync("SystemManager", "CreateSysTemplate", token, ("category", "Attachments"), ("name", "attach"), ("lang", language), ("content", "{senderUserName} sends: {message}"));
            await server.WebCoreAsync("SystemManager", "CreateSysTemplate", token, ("category", "AttaMailTitle"), ("name", "attach"), ("lang", language), ("content", "Files from {senderUserName}"));
            string name = "report" + Guid.NewGuid().ToString("N") + ".txt";
            int fileId = (await server.UploadAsync(token, 1, name, Encoding.UTF8.GetBytes("quarterly figures"))).GetProperty("files")[0].GetProperty("fileId").GetInt32();

            JsonElement sent = await server.WebCoreAsync("FileEmailManager", "SendAttachEmail", token, ("userMailList", "reader@example.com"), ("outpublishRemark", "see attached"), ("fileIdList", fileId.ToString()));

            Assert.Equal(0, sent.GetProperty("result").GetInt32());
            MimeMessage mail = Mails().Single(m => m.Attachments.OfType<MimePart>().Any(a => a.FileName == name));
            Assert.StartsWith("Files from ", mail.Subject);
            Assert.Contains("sends: see attached", mail.HtmlBody);
            Assert.Equal("reader@example.com", mail.To.Mailboxes.Single().Address);
            using (var content = new MemoryStream())
            {
                mail.Attachments.OfType<MimePart>().Single().Content.DecodeTo(content);
                Assert.Equal("quarterly figures", Encoding.UTF8.GetString(content.ToArray()));
            }
        }

        [Fact]
        public async Task AFileSentByLinkOpensWithTheMailedPasswordOnlyAndItsCodeOpensOnlyItsFile()
        {
            string token = await UseMailStandInAsync();
            int fileId = (await server.UploadAsync(token, 1, "link" + Guid.NewGuid().ToString("N") + ".txt", Encoding.UTF8.GetBytes("x"))).GetProperty("files")[0].GetProperty("fileId").GetInt32();
            string subject = "Link " + Guid.NewGuid().ToString("N");

            await server.WebCoreAsync("FileEmailManager", "SendFileEmail", token, ("recipients", "reader@example.com"), ("attachments", $"a.txt,1,0,{fileId}"), ("expiredTime", "2030-01-31"),
                ("securityLevel", "2"), ("subject", subject), ("content", "From {senderUserName} until {expiredTime}"), ("templateName", "t"), ("mailSendWay", "2"), ("enabledPassword", "true"));

            string body = Mails().Single(m => m.Subject == subject).HtmlBody;
            Assert.Contains("until 2030-01-31", body);
            string code = Regex.Match(body, "EmailCode=([0-9a-f]{32})").Groups[1].Value;
            string password = Regex.Match(body, @":(\d{6})</div>").Groups[1].Value;
            Assert.Equal(1, (await CheckPasswordAsync(code, "000000" == password ? "111111" : "000000")).GetProperty("result").GetInt32());
            Assert.Equal(0, (await CheckPasswordAsync(code, password)).GetProperty("result").GetInt32());
            Assert.Equal(fileId, (await server.WebCoreAsync("WebClient", "LoadMailFile", "", ("mailCode", code), ("fileId", fileId.ToString()))).GetProperty("file").GetProperty("id").GetInt32());
            Assert.NotEqual(0, (await server.WebCoreAsync("WebClient", "LoadMailFile", "", ("mailCode", code), ("fileId", "99999999"))).GetProperty("result").GetInt32());
            JsonElement sentFiles = (await server.WebCoreAsync("FileManager", "GetFilesBySentEmailCode", token, ("emailCode", code))).GetProperty("sentFiles");
            Assert.Contains(sentFiles.EnumerateArray(), f => f.TryGetProperty("fileId", out JsonElement id) && id.GetInt32() == fileId);
        }

        [Fact]
        public async Task TheMembersOfAnOwnUserGroupAreMailRecipients()
        {
            string token = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);
            string userId = Guid.NewGuid().ToString("N");
            string account = "r" + userId.Substring(0, 12);
            await server.ExecuteAsync("INSERT INTO UserModel (ID, Account, Name, Password, Status, Role, Gender, PasswordWrongCount, EnablePersonFolder, MaxFolderSzie, PasswordLastChangeTime, CreateTime, Email) "
                + $"VALUES ('{userId}', '{account}', '{account}', UPPER(MD5('Other@2026')), 0, 0, 0, 0, 0, 0, NOW(), NOW(), '{account}@example.com')");
            string group = (await AdminPostAsync(token, "/Admin/Group/CreateGroup", ("jsonGroupInfo", "{\"name\":\"Mine\",\"code\":\"" + account + "\"}"))).GetProperty("data").GetProperty("id").GetString();
            await AdminPostAsync(token, "/Admin/Group/AddMembers", ("jsonMembersInfo", "[{\"groupId\":\"" + group + "\",\"id\":\"" + userId + "\",\"memberType\":1}]"));
            string identity = (await server.ExecuteScalarAsync($"SELECT IdentityId FROM GroupModel WHERE ID = '{group}'")).ToString();

            JsonElement recipients = await server.WebCoreAsync("FileEmailManager", "GetRecipients", token, ("strContacterIds", ""), ("strUserIds", ""), ("strMyUserGroupIds", identity), ("strUserGroupIds", ""));

            Assert.Equal(account + "@example.com", Assert.Single(recipients.GetProperty("emailList").EnumerateArray()).GetString());
        }

        private async Task<JsonElement> AdminPostAsync(string token, string path, params (string Name, string Value)[] values)
        {
            var request = new HttpRequestMessage(HttpMethod.Post, path) { Content = new FormUrlEncodedContent(values.ToDictionary(v => v.Name, v => v.Value)) };
            request.Headers.Add("Cookie", "token=" + token);
            return JsonDocument.Parse(await (await server.Client.SendAsync(request)).Content.ReadAsStringAsync()).RootElement;
        }

        /// <summary>
        /// Points the instance's mail settings at the mail stand-in; the administrator's token.
        /// </summary>
        private async Task<string> UseMailStandInAsync()
        {
            string token = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);
            await server.WebCoreAsync("SystemManager", "UpdateInstanceConfiger", token, ("sendMailServerType", "0"), ("smtpEmail", "melvoza@example.com"), ("smtpPassword", ""),
                ("smtpUserName", ""), ("smtpServer", "127.0.0.1"), ("smtpPort", "12525"), ("smtpUseSSL", "false"), ("smtpUseAuthentication", "false"), ("mailSendWay", "0"));
            return token;
        }

        private MimeMessage[] Mails()
        {
            return Directory.Exists(server.MailFolder) ? Directory.GetFiles(server.MailFolder, "*.eml").Select(f => MimeMessage.Load(f)).ToArray() : new MimeMessage[0];
        }

        private Task<JsonElement> CheckPasswordAsync(string emailCode, string password)
        {
            return server.WebCoreAsync("PublishManager", "CheckPublishPasswordByCode", "", ("EmailCode", emailCode), ("password", password), ("code", ""));
        }

        [Fact]
        public async Task TheProcessMailTemplatesAreListed()
        {
            string token = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);
            foreach (string name in new[] { "Approved", "Rejected" })
            {
                await server.WebCoreAsync("SystemManager", "CreateSysTemplate", token, ("category", "ProcessMail"), ("name", name), ("lang", "en"), ("content", "Your request: " + name));
            }

            JsonElement list = JsonDocument.Parse(await server.Client.GetStringAsync($"/Mail/MailTemplateList?token={token}")).RootElement;

            Assert.Equal(0, list.GetProperty("result").GetInt32());
            Assert.Equal(new[] { "Approved", "Rejected" }, list.GetProperty("data").EnumerateArray().Select(t => t.GetProperty("Name").GetString()).OrderBy(n => n).ToArray());
        }
    }
}
