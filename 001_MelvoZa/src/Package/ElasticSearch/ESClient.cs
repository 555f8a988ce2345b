using Elasticsearch.Net;
using Nest;

namespace MelvoZa.Package.ElasticSearch
{
    /// <summary>
    /// A NEST client of one Elasticsearch server with the calls the program makes.
    /// </summary>
    public class ESClient
    {
        private readonly ElasticClient client;

        public ESClient(ElasticClient client)
        {
            this.client = client;
        }

        /// <summary>
        /// Whether the cluster answers its health and the status is not red.
        /// </summary>
        public bool ClusterHealth()
        {
            var response = client.Cluster.Health();
            return response.IsValid && response.Status != Health.Red;
        }

        public bool IndexExists(string index)
        {
            var response = client.Indices.Exists(index);
            return response.IsValid && response.Exists;
        }

        /// <summary>
        /// Creates the index with the settings and mappings given as JSON.
        /// </summary>
        public bool IndicesCreate(string index, string jsonBody)
        {
            var response = client.LowLevel.Indices.Create<StringResponse>(index, PostData.String(jsonBody));
            return Accepted(response);
        }

        public bool PutPipeline(string id, PutPipelineDescriptor descriptor)
        {
            var response = client.Ingest.PutPipeline(id, d => descriptor);
            return response.IsValid;
        }

        /// <summary>
        /// Puts the mapping given as JSON into an existing index.
        /// </summary>
        public bool IndicesPut(string index, string jsonBody)
        {
            var response = client.LowLevel.Indices.PutMapping<StringResponse>(index, PostData.String(jsonBody));
            return Accepted(response);
        }

        /// <summary>
        /// Whether a low-level call got a 2xx answer (the low-level client counts a 404 as a success).
        /// </summary>
        private static bool Accepted(StringResponse response)
        {
            return response.HttpStatusCode >= 200 && response.HttpStatusCode < 300;
        }
    }
}
