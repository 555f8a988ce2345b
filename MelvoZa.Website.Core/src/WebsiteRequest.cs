using System;
using System.Net.Http;

namespace MelvoZa.Website
{
    /// <summary>
    /// Plain HTTP requests of the website to other servers.
    /// </summary>
    public class WebsiteRequest
    {
        private static readonly HttpClient Client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };

        public WebsiteRequest(string cookie)
        {
            Cookie = cookie;
        }

        /// <summary>
        /// The cookie sent with each request (none when empty).
        /// </summary>
        public string Cookie { get; }

        /// <summary>
        /// The body that a GET of url answers; when throwOnError is false, a failed request answers an empty string.
        /// </summary>
        public string Get(string url, bool throwOnError)
        {
            var message = new HttpRequestMessage(HttpMethod.Get, url);
            if (!string.IsNullOrEmpty(Cookie))
            {
                message.Headers.Add("Cookie", Cookie);
            }
            try
            {
                using (HttpResponseMessage response = Client.SendAsync(message).Result)
                {
                    response.EnsureSuccessStatusCode();
                    return response.Content.ReadAsStringAsync().Result;
                }
            }
            catch (Exception) when (!throwOnError)
            {
                return string.Empty;
            }
        }
    }
}
