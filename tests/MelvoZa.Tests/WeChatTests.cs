using System;
using System.Net.Http;
using System.Threading.Tasks;
using Xunit;

namespace MelvoZa.Tests
{
    /// <summary>
    /// WeChat and DingTalk sign-in. Without a licence of the WeChat module the OAuth returns answer the
    /// not-licensed page; the DingTalk code return signs a bound user in (through the sign-in stand-in), an unknown one not.
    /// </summary>
    [Collection("server")]
    public class WeChatTests
    {
        private readonly ServerFixture server;

        public WeChatTests(ServerFixture server)
        {
            this.server = server;
        }

        [Fact]
        public async Task OAuthReturnsAnswerNotLicensed()
        {
            Assert.Equal("/WeChat/IsLIc?isWeChat=True", (await server.Client.GetAsync("/WeChat/Redirect?code=x&state=PublicRoot_1_app")).Headers.Location.ToString());
            Assert.Equal("/WeChat/IsLIc?isWeChat=False", (await server.Client.GetAsync("/WeChat/About?code=x")).Headers.Location.ToString());
            Assert.Contains("WeChat sign-in is not licensed.", await server.Client.GetStringAsync("/WeChat/IsLIc?isWeChat=true&lang=en"));
        }

        [Fact]
        public async Task DingTalkCodeOfABoundUserSignsItInAndAnUnknownCodeDoesNot()
        {
            string weChatName = "wx" + Guid.NewGuid().ToString("N");
            await server.ExecuteAsync($"INSERT INTO DmsWeChatAssociated (WeChatName, Account) VALUES ('{weChatName}', 'admin')");
            string sessions = "SELECT COUNT(*) FROM SignedInUserModel WHERE ClientType = 256";
            long before = Convert.ToInt64(await server.ExecuteScalarAsync(sessions));

            using (var standin = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false }))
            {
                string back = (await standin.GetAsync($"{ServerFixture.WeChatUrl}/connect/oauth2/authorize?redirect_uri={ServerFixture.BaseUrl}/WeChat/LoginIn&state=s&userid={weChatName}")).Headers.Location.ToString();
                await server.Client.GetAsync(back);
            }
            Assert.Equal(before + 1, Convert.ToInt64(await server.ExecuteScalarAsync(sessions)));

            await server.Client.GetAsync("/WeChat/LoginIn?code=unknown");
            Assert.Equal(before + 1, Convert.ToInt64(await server.ExecuteScalarAsync(sessions)));
        }
    }
}
