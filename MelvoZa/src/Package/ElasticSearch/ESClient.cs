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
        /// Indexes the document under the id it gives, made searchable at once when refresh is set; its id, or null.
        /// </summary>
        public string Index<T>(string index, T document, System.Func<T, string> getId, bool refresh) where T : class
        {
            var response = client.Index(document, i => i.Index(index).Id(getId(document)).Refresh(refresh ? Refresh.True : Refresh.False));
            return response.IsValid ? response.Id : null;
        }

        /// <summary>
        /// The documents of the index that the query (Lucene syntax; all when empty) finds, a page of them, sorted by
        /// the field when one is named.
        /// </summary>
        public System.Collections.Generic.IList<T> SearchByQueryString<T>(string index, string query, int from, int size, out long total, string sortField = null, bool descending = false) where T : class
        {
            var response = client.Search<T>(s => s.Index(index).From(from).Size(size).Query(q => q.QueryString(qs => qs.Query(query)))
                .Sort(so => sortField == null ? so : descending ? so.Descending(sortField) : so.Ascending(sortField)));
            total = response.IsValid ? response.Total : 0;
            return response.IsValid ? System.Linq.Enumerable.ToList(response.Documents) : new System.Collections.Generic.List<T>();
        }

        /// <summary>
        /// Deletes the document of that id; whether it was there.
        /// </summary>
        public bool Delete(string index, string id)
        {
            var response = client.LowLevel.Delete<StringResponse>(index, id);
            return response.HttpStatusCode == 200;
        }

        /// <summary>
        /// The sources of the hits of a search given as its JSON body (query, from, size ...), and how many it finds.
        /// </summary>
        public System.Collections.Generic.IList<Newtonsoft.Json.Linq.JObject> SearchByJson(string index, string jsonBody, out long total)
        {
            var body = Search(index, jsonBody);
            var hits = body != null ? Newtonsoft.Json.Linq.JObject.Parse(body)["hits"] : null;
            total = hits == null ? 0 : (long)hits["total"]["value"];
            return hits == null ? new System.Collections.Generic.List<Newtonsoft.Json.Linq.JObject>()
                : System.Linq.Enumerable.ToList(System.Linq.Enumerable.Select(hits["hits"], h => (Newtonsoft.Json.Linq.JObject)h["_source"]));
        }

        /// <summary>
        /// The answer of the SQL query (Elasticsearch SQL) over the indexes.
        /// </summary>
        public QuerySqlResponse SearchBySql(string sql)
        {
            return client.Sql.Query(q => q.Query(sql));
        }

        /// <summary>
        /// The search server's answer (JSON) to the search request given as JSON, or null when it refuses it.
        /// </summary>
        public string Search(string index, string jsonBody)
        {
            var response = client.LowLevel.Search<StringResponse>(index, PostData.String(jsonBody));
            return Accepted(response) ? response.Body : null;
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
