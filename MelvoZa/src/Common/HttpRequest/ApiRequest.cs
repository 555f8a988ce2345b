using System;
using System.Collections.Generic;
using System.Net.Http;
using MelvoZa.Package.Log;
using Newtonsoft.Json;

namespace MelvoZa.Common.HttpRequest
{
    /// <summary>
    /// Calls the API of another server of the installation (such as the main region's WebCore).
    /// </summary>
    public static class ApiRequest
    {
        /// <summary>
        /// Posts the parameters as form fields to "serverUrl/path". A failed call gives a result with a
        /// non-zero Code (the HTTP status, or -1 when no answer came) and no Dict.
        /// </summary>
        public static ApiResult Post(string serverUrl, string path, IDictionary<string, string> parameters, bool isForm)
        {
            var result = new ApiResult();
            string url = serverUrl.TrimEnd('/') + "/" + path.TrimStart('/');
            try
            {
                HttpClient client = HttpClientLocator.CreateClient();
                using (var content = new FormUrlEncodedContent(parameters))
                using (HttpResponseMessage response = client.PostAsync(url, content).Result)
                {
                    result.RawData = response.Content.ReadAsStringAsync().Result;
                    result.Code = response.IsSuccessStatusCode ? 0 : (int)response.StatusCode;
                }
            }
            catch (Exception ex)
            {
                LogManager.Error("ApiRequest.Post", url, ex);
                result.Code = -1;
                return result;
            }
            try
            {
                result.Dict = JsonConvert.DeserializeObject<Dictionary<string, object>>(result.RawData);
            }
            catch (JsonException)
            {
                result.Dict = null;
            }
            return result;
        }
    }
}
