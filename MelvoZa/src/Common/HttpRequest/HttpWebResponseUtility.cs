using System;
using System.Net;
using System.Net.Http;
using System.Text;
using Microsoft.AspNetCore.Http;

namespace MelvoZa.Common.HttpRequest
{
    /// <summary>
    /// Plain HTTP requests to other servers.
    /// </summary>
    public static class HttpWebResponseUtility
    {
        private static readonly IHttpContextAccessor accessor = new HttpContextAccessor();

        /// <summary>
        /// The current request's client address: the first of X-Forwarded-For, else the connection's.
        /// </summary>
        public static string GetRequestIP()
        {
            HttpContext context = accessor.HttpContext;
            string forwarded = context.Request.Headers["X-Forwarded-For"];
            if (!string.IsNullOrEmpty(forwarded))
            {
                return forwarded.Split(',')[0].Trim();
            }
            IPAddress address = context.Connection.RemoteIpAddress;
            if (address == null)
            {
                return string.Empty;
            }
            return address.IsIPv4MappedToIPv6 ? address.MapToIPv4().ToString() : address.ToString();
        }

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
