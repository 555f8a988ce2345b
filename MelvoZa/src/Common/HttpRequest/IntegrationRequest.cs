using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;

namespace MelvoZa.Common.HttpRequest
{
    /// <summary>
    /// Plain web API calls to other servers.
    /// </summary>
    public static class IntegrationRequest
    {
        /// <summary>
        /// Gets the url with the parameters as its query string and returns the answer's text, read in the
        /// given encoding.
        /// </summary>
        public static string WebApiGet(string url, IDictionary<string, string> parameters, Encoding encoding, string contentType, string userAgent)
        {
            string query = string.Join("&", parameters.Select(p => Uri.EscapeDataString(p.Key) + "=" + Uri.EscapeDataString(p.Value ?? "")));
            string fullUrl = url + (url.Contains("?") ? "&" : "?") + query;
            using (var request = new HttpRequestMessage(HttpMethod.Get, fullUrl))
            {
                if (!string.IsNullOrEmpty(userAgent))
                {
                    request.Headers.TryAddWithoutValidation("User-Agent", userAgent);
                }
                using (HttpResponseMessage response = HttpClientLocator.CreateClient().SendAsync(request).Result)
                {
                    byte[] bytes = response.Content.ReadAsByteArrayAsync().Result;
                    return encoding.GetString(bytes);
                }
            }
        }
    }
}
