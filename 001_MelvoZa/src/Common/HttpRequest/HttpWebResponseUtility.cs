using System;
using System.Net.Http;
using System.Text;

namespace MelvoZa.Common.HttpRequest
{
    /// <summary>
    /// Plain HTTP requests to other servers.
    /// </summary>
    public static class HttpWebResponseUtility
    {
        /// <summary>
        /// GETs the address within the timeout (milliseconds), with the user agent and cookies given (when not
        /// empty), and reads the answer in the encoding; throws when the server cannot be reached or answers an
        /// error.
        /// </summary>
        public static void CreateGetHttpResponse(string url, int timeout, string userAgent, Encoding encoding, ref string html, string cookies)
        {
            using (var client = new HttpClient { Timeout = TimeSpan.FromMilliseconds(timeout) })
            using (var request = new HttpRequestMessage(HttpMethod.Get, url))
            {
                if (!string.IsNullOrEmpty(userAgent))
                {
                    request.Headers.UserAgent.ParseAdd(userAgent);
                }
                if (!string.IsNullOrEmpty(cookies))
                {
                    request.Headers.Add("Cookie", cookies);
                }
                using (HttpResponseMessage response = client.Send(request))
                {
                    response.EnsureSuccessStatusCode();
                    html = encoding.GetString(response.Content.ReadAsByteArrayAsync().Result);
                }
            }
        }

        /// <summary>
        /// POSTs the JSON (in the encoding) within the timeout (milliseconds), with the user agent when not empty,
        /// and reads the answer; throws as CreateGetHttpResponse.
        /// </summary>
        public static void CreatePostHttpResponseForJson(string url, string json, int timeout, string userAgent, Encoding encoding, ref string html)
        {
            using (var client = new HttpClient { Timeout = TimeSpan.FromMilliseconds(timeout) })
            using (var request = new HttpRequestMessage(HttpMethod.Post, url) { Content = new StringContent(json, encoding, "application/json") })
            {
                if (!string.IsNullOrEmpty(userAgent))
                {
                    request.Headers.UserAgent.ParseAdd(userAgent);
                }
                using (HttpResponseMessage response = client.Send(request))
                {
                    response.EnsureSuccessStatusCode();
                    html = encoding.GetString(response.Content.ReadAsByteArrayAsync().Result);
                }
            }
        }
    }
}
