using MelvoZa.Api.Configuration;
using MelvoZa.WebApiServer.DingModel.Models;
using System;

namespace MelvoZa.WebApiServer.DingModel
{
    /// <summary>
    /// The DingTalk calls of the sign-in: sent to the DingTalk API at setting "DingTalk:ApiUrl".
    /// </summary>
    public static class EnterpriseBusiness
    {
        /// <summary>
        /// An access token of the application; null when DingTalk does not answer.
        /// </summary>
        public static TokenModel GetToken(string corpId, string corpSecret)
        {
            return Get<TokenModel>($"/gettoken?appkey={Uri.EscapeDataString(corpId)}&appsecret={Uri.EscapeDataString(corpSecret)}");
        }

        /// <summary>
        /// The user the sign-in code stands for; null when DingTalk does not answer.
        /// </summary>
        public static UserModel GetCurrentUser(string accessToken, string code)
        {
            return Get<UserModel>($"/user/getuserinfo?access_token={Uri.EscapeDataString(accessToken)}&code={Uri.EscapeDataString(code ?? "")}");
        }

        private static T Get<T>(string pathAndQuery) where T : class
        {
            try
            {
                return Senparc.CO2NET.HttpUtility.Get.GetJson<T>(null, ConfigManager.Get("DingTalk:ApiUrl").TrimEnd('/') + pathAndQuery);
            }
            catch (Exception ex)
            {
                Controllers.Helper.WriteLog("DingTalk: " + ex.Message);
                return null;
            }
        }
    }

    /// <summary>
    /// Values the WeChat controller keeps between requests (the application's memory cache).
    /// </summary>
    public static class HttpCache
    {
        private static readonly System.Collections.Concurrent.ConcurrentDictionary<string, object> Cache = new System.Collections.Concurrent.ConcurrentDictionary<string, object>();

        public static object GetCache(string key)
        {
            return Cache.TryGetValue(key, out object value) ? value : null;
        }

        public static void SetCache(string key, object value)
        {
            Cache[key] = value;
        }

        public static void RemoveKey(string key)
        {
            Cache.TryRemove(key, out object value);
        }
    }
}
