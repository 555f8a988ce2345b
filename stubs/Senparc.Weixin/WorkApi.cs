// Replacement for the Senparc.Weixin packages (not served): only the members the WeChat controller calls. Each call
// goes to the WeChat Work API whose address is setting "WeChat:ApiUrl" (appsettings.json of the working folder, or
// the environment variable WeChat__ApiUrl); an answer whose errcode is not 0 throws.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net.Http;
using System.Text.Json;
using Microsoft.Extensions.Configuration;

namespace Senparc.CO2NET.HttpUtility
{
    public static class Get
    {
        private static readonly HttpClient Client = new HttpClient();

        /// <summary>
        /// Gets the address and reads its JSON answer as T.
        /// </summary>
        public static T GetJson<T>(IServiceProvider serviceProvider, string url)
        {
            string json = Client.GetStringAsync(url).GetAwaiter().GetResult();
            return JsonSerializer.Deserialize<T>(json);
        }
    }
}

namespace Senparc.Weixin.Work
{
    public class WorkJsonResult
    {
        public int errcode { get; set; }

        public string errmsg { get; set; }
    }

    internal static class WorkApi
    {
        internal static string Url(string pathAndQuery)
        {
            IConfiguration settings = new ConfigurationBuilder().SetBasePath(Directory.GetCurrentDirectory()).AddJsonFile("appsettings.json", true).AddEnvironmentVariables().Build();
            return settings["WeChat:ApiUrl"].TrimEnd('/') + pathAndQuery;
        }

        internal static T Get<T>(string pathAndQuery) where T : WorkJsonResult
        {
            T result = CO2NET.HttpUtility.Get.GetJson<T>(null, Url(pathAndQuery));
            if (result.errcode != 0)
            {
                throw new InvalidOperationException($"WeChat Work error {result.errcode}: {result.errmsg}");
            }
            return result;
        }
    }
}

namespace Senparc.Weixin.Work.Entities
{
    public class AccessTokenResult : WorkJsonResult
    {
        public string access_token { get; set; }

        public int expires_in { get; set; }
    }

    public class JsApiTicketResult : WorkJsonResult
    {
        public string ticket { get; set; }

        public int expires_in { get; set; }
    }
}

namespace Senparc.Weixin.Work.Containers
{
    /// <summary>
    /// The access token of each corp id and secret, asked for once and kept until it expires or a new one is asked for.
    /// </summary>
    public static class AccessTokenContainer
    {
        private static readonly ConcurrentDictionary<string, (string Token, DateTime Expires)> Tokens = new ConcurrentDictionary<string, (string, DateTime)>();

        public static void Register(string corpId, string corpSecret)
        {
            Tokens.TryAdd(corpId + "\n" + corpSecret, (null, DateTime.MinValue));
        }

        public static string GetToken(string corpId, string corpSecret, bool getNewToken = false)
        {
            string key = corpId + "\n" + corpSecret;
            if (getNewToken || !Tokens.TryGetValue(key, out var kept) || kept.Token == null || kept.Expires <= DateTime.Now)
            {
                var result = WorkApi.Get<Entities.AccessTokenResult>($"/cgi-bin/gettoken?corpid={Uri.EscapeDataString(corpId)}&corpsecret={Uri.EscapeDataString(corpSecret)}");
                kept = (result.access_token, DateTime.Now.AddSeconds(result.expires_in));
                Tokens[key] = kept;
            }
            return kept.Token;
        }
    }

    public static class JsApiTicketContainer
    {
        public static Entities.JsApiTicketResult GetTicketResult(string corpId, string corpSecret)
        {
            return WorkApi.Get<Entities.JsApiTicketResult>("/cgi-bin/get_jsapi_ticket?access_token=" + Uri.EscapeDataString(AccessTokenContainer.GetToken(corpId, corpSecret)));
        }
    }
}

namespace Senparc.Weixin.Work.AdvancedAPIs.OAuth2
{
    public class GetUserInfoResult : WorkJsonResult
    {
        public string UserId { get; set; }

        public string DeviceId { get; set; }
    }
}

namespace Senparc.Weixin.Work.AdvancedAPIs
{
    public static class OAuth2Api
    {
        /// <summary>
        /// The WeChat Work user whose sign-in the OAuth code stands for.
        /// </summary>
        public static OAuth2.GetUserInfoResult GetUserId(string accessToken, string code, string agentId)
        {
            return WorkApi.Get<OAuth2.GetUserInfoResult>($"/cgi-bin/user/getuserinfo?access_token={Uri.EscapeDataString(accessToken)}&code={Uri.EscapeDataString(code ?? "")}");
        }
    }
}
