using System.Net.Http;
using System.Text;
using Newtonsoft.Json;

namespace MelvoZa.Website.Core.OnlineEditing
{
    public partial class OnlyOfficeManager
    {
        /// <summary>
        /// Sends a command (such as "forcesave") for the document of the key to the editing server's command service and
        /// returns its answer.
        /// </summary>
        public string SendWebOfficeMsg(string url, string command, string fileKey, string userData)
        {
            using (var httpClient = new HttpClient())
            {
                string body = JsonConvert.SerializeObject(new { c = command, key = fileKey, userdata = userData });
                HttpResponseMessage response = httpClient.PostAsync(url, new StringContent(body, Encoding.UTF8, "application/json")).Result;
                return response.Content.ReadAsStringAsync().Result;
            }
        }
    }
}
