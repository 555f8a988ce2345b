using System;
using Elasticsearch.Net;
using MelvoZa.Api.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Nest;

namespace MelvoZa.Package.ElasticSearch
{
    /// <summary>
    /// Builds and keeps the clients of the search and devops Elasticsearch servers named by the settings
    /// "ElasticSearch:SearchUrl" and "ElasticSearch:DevopsUrl".
    /// </summary>
    public static class ESClientProvider
    {
        private static readonly object locker = new object();
        private static IServiceProvider serviceProvider;
        private static ESClient searchClient;
        private static ESClient devopsClient;

        /// <summary>
        /// The app's services; once set, clients built from then on use its registered connection.
        /// </summary>
        internal static IServiceProvider ServiceProvider
        {
            set
            {
                lock (locker)
                {
                    serviceProvider = value;
                    searchClient = null;
                    devopsClient = null;
                }
            }
        }

        public static ESClient GetESSearchClient()
        {
            lock (locker)
            {
                if (searchClient == null)
                {
                    searchClient = Create(ConfigManager.Get("ElasticSearch:SearchUrl", "http://127.0.0.1:9200"));
                }
                return searchClient;
            }
        }

        /// <summary>
        /// The devops client, or null when "ElasticSearch:DevopsUrl" is empty.
        /// </summary>
        public static ESClient GetESDevopsClient()
        {
            string url = ConfigManager.Get("ElasticSearch:DevopsUrl", null);
            if (string.IsNullOrEmpty(url))
            {
                return null;
            }
            lock (locker)
            {
                if (devopsClient == null)
                {
                    devopsClient = Create(url);
                }
                return devopsClient;
            }
        }

        private static ESClient Create(string url)
        {
            IConnection connection = serviceProvider?.GetService<IConnection>();
            var pool = new SingleNodeConnectionPool(new Uri(url));
            var settings = connection == null ? new ConnectionSettings(pool) : new ConnectionSettings(pool, connection);
            // The indexes name their fields in lower case (filename, filecreatetime, parentfolderid ...).
            settings.DefaultFieldNameInferrer(name => name.ToLowerInvariant());
            return new ESClient(new ElasticClient(settings));
        }
    }
}
