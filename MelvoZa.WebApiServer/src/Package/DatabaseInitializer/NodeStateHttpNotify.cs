using MelvoZa.Package.Log;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Net.Http;

namespace MelvoZa.Package.DatabaseInitializer
{
    /// <summary>
    /// Asks the database-init service over HTTP for the state of the modules' databases:
    /// GET {url}?moduleId={id} answers a JSON object {"moduleId": id, "state": "available" | "unavailable"}.
    /// </summary>
    public class NodeStateHttpNotify
    {
        private static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };

        private readonly string _url;

        private readonly List<Module> _modules;

        public NodeStateHttpNotify(string url, List<Module> modules)
        {
            _url = url;
            _modules = modules;
        }

        /// <summary>
        /// The state the service reports for the module; Unknown when the service can't be reached or answers otherwise.
        /// </summary>
        public NodeState TryGetState(string moduleId)
        {
            try
            {
                string separator = _url.Contains("?") ? "&" : "?";
                string requestUrl = _url + separator + "moduleId=" + Uri.EscapeDataString(moduleId);
                using (var response = client.GetAsync(requestUrl).GetAwaiter().GetResult())
                {
                    if (!response.IsSuccessStatusCode)
                    {
                        return NodeState.Unknown;
                    }
                    string body = response.Content.ReadAsStringAsync().GetAwaiter().GetResult();
                    string state = (string)JObject.Parse(body)["state"];
                    if (string.Equals(state, "available", StringComparison.OrdinalIgnoreCase))
                    {
                        return NodeState.Available;
                    }
                    if (string.Equals(state, "unavailable", StringComparison.OrdinalIgnoreCase))
                    {
                        return NodeState.Unavailable;
                    }
                    return NodeState.Unknown;
                }
            }
            catch (Exception ex)
            {
                LogManager.Error("NodeStateHttpNotify", $"state of {moduleId} from {_url}: {ex.Message}");
                return NodeState.Unknown;
            }
        }
    }
}
