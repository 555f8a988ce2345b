using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using Xunit;

namespace MelvoZa.Tests
{
    /// <summary>
    /// I6: MailController lists the process mail templates.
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
