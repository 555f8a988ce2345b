// Stand-in for the Elasticsearch server: answers the REST calls NEST 7.17.5 makes (info, cluster health,
// indices, mappings, ingest pipelines, documents, searches and SQL) and keeps indices, pipelines and documents
// as JSON files under the data folder (setting "DataPath", default ./data) so they survive a restart.
using System.Text;
using System.Text.Json.Nodes;

var builder = WebApplication.CreateBuilder(args);
if (string.IsNullOrEmpty(builder.Configuration["urls"]))
{
    builder.WebHost.UseUrls("http://127.0.0.1:9200");
}
var store = new Store(builder.Configuration["DataPath"] ?? Path.Combine(Directory.GetCurrentDirectory(), "data"));
var app = builder.Build();

app.Use((context, next) =>
{
    context.Response.Headers["X-elastic-product"] = "Elasticsearch";
    return next();
});

app.MapGet("/", () => Json(200, new JsonObject
{
    ["name"] = "standin",
    ["cluster_name"] = "elasticsearch",
    ["cluster_uuid"] = "standin-cluster",
    ["version"] = new JsonObject
    {
        ["number"] = "7.17.5",
        ["build_flavor"] = "default",
        ["build_type"] = "tar",
        ["build_hash"] = "standin",
        ["build_date"] = "2022-06-23T21:57:28.736740635Z",
        ["build_snapshot"] = false,
        ["lucene_version"] = "8.11.1",
        ["minimum_wire_compatibility_version"] = "6.8.0",
        ["minimum_index_compatibility_version"] = "6.0.0-beta1"
    },
    ["tagline"] = "You Know, for Search"
}));

app.MapGet("/_cluster/health", () => Json(200, new JsonObject
{
    ["cluster_name"] = "elasticsearch",
    ["status"] = "green",
    ["timed_out"] = false,
    ["number_of_nodes"] = 1,
    ["number_of_data_nodes"] = 1,
    ["active_primary_shards"] = 0,
    ["active_shards"] = 0,
    ["relocating_shards"] = 0,
    ["initializing_shards"] = 0,
    ["unassigned_shards"] = 0,
    ["delayed_unassigned_shards"] = 0,
    ["number_of_pending_tasks"] = 0,
    ["number_of_in_flight_fetch"] = 0,
    ["task_max_waiting_in_queue_millis"] = 0,
    ["active_shards_percent_as_number"] = 100.0
}));

app.MapPut("/_ingest/pipeline/{id}", async (string id, HttpRequest request) =>
{
    store.PutPipeline(id, await ReadBody(request));
    return Json(200, new JsonObject { ["acknowledged"] = true });
});

app.MapGet("/_ingest/pipeline/{id}", (string id) =>
{
    var pipeline = store.GetPipeline(id);
    return pipeline == null ? Json(404, new JsonObject()) : Json(200, new JsonObject { [id] = pipeline });
});

app.MapMethods("/{index}", new[] { "HEAD" }, (string index) => Results.StatusCode(store.GetIndex(index) == null ? 404 : 200));

app.MapPut("/{index}", async (string index, HttpRequest request) =>
{
    var body = await ReadBody(request);
    var stored = new JsonObject
    {
        ["aliases"] = body["aliases"]?.DeepClone() ?? new JsonObject(),
        ["mappings"] = body["mappings"]?.DeepClone() ?? new JsonObject(),
        ["settings"] = body["settings"]?.DeepClone() ?? new JsonObject()
    };
    if (!store.CreateIndex(index, stored))
    {
        return Error(400, "resource_already_exists_exception", $"index [{index}] already exists", index);
    }
    return Json(200, new JsonObject { ["acknowledged"] = true, ["shards_acknowledged"] = true, ["index"] = index });
});

app.MapGet("/{index}", (string index) =>
{
    var stored = store.GetIndex(index);
    return stored == null ? IndexNotFound(index) : Json(200, new JsonObject { [index] = stored });
});

app.MapDelete("/{index}", (string index) =>
    store.DeleteIndex(index) ? Json(200, new JsonObject { ["acknowledged"] = true }) : IndexNotFound(index));

app.MapPut("/{index}/_mapping", async (string index, HttpRequest request) =>
{
    var body = await ReadBody(request);
    return store.PutMapping(index, body) ? Json(200, new JsonObject { ["acknowledged"] = true }) : IndexNotFound(index);
});

app.MapMethods("/{index}/_doc/{id}", new[] { "PUT", "POST" }, async (string index, string id, HttpRequest request) =>
{
    var body = await ReadBody(request);
    long version = store.PutDocument(index, id, body);
    var result = DocHeader(index, id, version);
    result["result"] = version == 1 ? "created" : "updated";
    result["_shards"] = new JsonObject { ["total"] = 1, ["successful"] = 1, ["failed"] = 0 };
    return Json(version == 1 ? 201 : 200, result);
});

app.MapGet("/{index}/_doc/{id}", (string index, string id) =>
{
    if (store.GetIndex(index) == null)
    {
        return IndexNotFound(index);
    }
    var doc = store.GetDocument(index, id);
    if (doc == null)
    {
        return Json(404, new JsonObject { ["_index"] = index, ["_type"] = "_doc", ["_id"] = id, ["found"] = false });
    }
    var result = DocHeader(index, id, (long)doc["version"]);
    result["found"] = true;
    result["_source"] = doc["source"].DeepClone();
    return Json(200, result);
});

app.MapDelete("/{index}/_doc/{id}", (string index, string id) =>
{
    if (store.GetIndex(index) == null)
    {
        return IndexNotFound(index);
    }
    long version = store.DeleteDocument(index, id);
    var result = DocHeader(index, id, version + 1);
    result["result"] = version == 0 ? "not_found" : "deleted";
    result["_shards"] = new JsonObject { ["total"] = 1, ["successful"] = 1, ["failed"] = 0 };
    return Json(version == 0 ? 404 : 200, result);
});

app.MapPost("/_sql", async (HttpRequest request) =>
{
    var body = await ReadBody(request);
    try
    {
        return Json(200, Sql.Run(body["query"].ToString(), index => store.GetIndex(index) == null ? throw new KeyNotFoundException(index) : store.GetDocuments(index).Select(d => d.Value)));
    }
    catch (KeyNotFoundException ex)
    {
        return Error(400, "verification_exception", "Unknown index [" + ex.Message + "]", ex.Message);
    }
    catch (Exception ex) when (ex is FormatException || ex is NotSupportedException || ex is ArgumentOutOfRangeException)
    {
        return Error(400, "parsing_exception", ex.Message, "_sql");
    }
});

app.MapMethods("/{index}/_search", new[] { "GET", "POST" }, async (string index, HttpRequest request) =>
{
    var body = await ReadBody(request);
    var names = index.Split(',');
    if (names.Any(n => store.GetIndex(n) == null))
    {
        return IndexNotFound(index);
    }
    try
    {
        return Json(200, Search.Run(names.SelectMany(store.GetDocuments), index, body));
    }
    catch (Exception ex) when (ex is FormatException || ex is NotSupportedException)
    {
        return Error(400, "query_shard_exception", ex.Message, index);
    }
});

app.Run();

static async Task<JsonObject> ReadBody(HttpRequest request)
{
    using var reader = new StreamReader(request.Body, Encoding.UTF8);
    string text = await reader.ReadToEndAsync();
    return string.IsNullOrWhiteSpace(text) ? new JsonObject() : JsonNode.Parse(text).AsObject();
}

static JsonObject DocHeader(string index, string id, long version) => new JsonObject
{
    ["_index"] = index,
    ["_type"] = "_doc",
    ["_id"] = id,
    ["_version"] = version,
    ["_seq_no"] = version - 1,
    ["_primary_term"] = 1
};

static IResult Json(int status, JsonNode body) => Results.Text(body.ToJsonString(), "application/json", Encoding.UTF8, status);

static IResult IndexNotFound(string index) => Error(404, "index_not_found_exception", $"no such index [{index}]", index);

static IResult Error(int status, string type, string reason, string index)
{
    var cause = new JsonObject { ["type"] = type, ["reason"] = reason, ["index"] = index };
    var error = (JsonObject)cause.DeepClone();
    error["root_cause"] = new JsonArray(cause);
    return Json(status, new JsonObject { ["error"] = error, ["status"] = status });
}

/// <summary>
/// Indices, pipelines and documents as JSON files: indices/{index}.json, pipelines/{id}.json, docs/{index}/{id}.json.
/// </summary>
class Store
{
    private readonly object locker = new object();
    private readonly string root;

    public Store(string root)
    {
        this.root = root;
        Directory.CreateDirectory(Path.Combine(root, "indices"));
        Directory.CreateDirectory(Path.Combine(root, "pipelines"));
        Directory.CreateDirectory(Path.Combine(root, "docs"));
    }

    public JsonObject GetIndex(string index)
    {
        lock (locker)
        {
            return Read(IndexFile(index));
        }
    }

    public bool CreateIndex(string index, JsonObject stored)
    {
        lock (locker)
        {
            if (File.Exists(IndexFile(index)))
            {
                return false;
            }
            Write(IndexFile(index), stored);
            return true;
        }
    }

    public bool DeleteIndex(string index)
    {
        lock (locker)
        {
            if (!File.Exists(IndexFile(index)))
            {
                return false;
            }
            File.Delete(IndexFile(index));
            if (Directory.Exists(DocFolder(index)))
            {
                Directory.Delete(DocFolder(index), true);
            }
            return true;
        }
    }

    public bool PutMapping(string index, JsonObject mapping)
    {
        lock (locker)
        {
            var stored = Read(IndexFile(index));
            if (stored == null)
            {
                return false;
            }
            if (stored["mappings"] is not JsonObject mappings)
            {
                mappings = new JsonObject();
                stored["mappings"] = mappings;
            }
            Merge(mappings, mapping);
            Write(IndexFile(index), stored);
            return true;
        }
    }

    public void PutPipeline(string id, JsonObject pipeline)
    {
        lock (locker)
        {
            Write(Path.Combine(root, "pipelines", Encode(id) + ".json"), pipeline);
        }
    }

    public JsonObject GetPipeline(string id)
    {
        lock (locker)
        {
            return Read(Path.Combine(root, "pipelines", Encode(id) + ".json"));
        }
    }

    /// <summary>
    /// Keeps the document (creating its index as Elasticsearch does) and returns its new version.
    /// </summary>
    public long PutDocument(string index, string id, JsonObject source)
    {
        lock (locker)
        {
            if (!File.Exists(IndexFile(index)))
            {
                Write(IndexFile(index), new JsonObject { ["aliases"] = new JsonObject(), ["mappings"] = new JsonObject(), ["settings"] = new JsonObject() });
            }
            var old = Read(DocFile(index, id));
            long version = old == null ? 1 : (long)old["version"] + 1;
            Directory.CreateDirectory(DocFolder(index));
            Write(DocFile(index, id), new JsonObject { ["version"] = version, ["source"] = source.DeepClone() });
            return version;
        }
    }

    public JsonObject GetDocument(string index, string id)
    {
        lock (locker)
        {
            return Read(DocFile(index, id));
        }
    }

    /// <summary>
    /// Removes the document and returns the version it had, or 0 when there was none.
    /// </summary>
    public long DeleteDocument(string index, string id)
    {
        lock (locker)
        {
            var old = Read(DocFile(index, id));
            if (old == null)
            {
                return 0;
            }
            File.Delete(DocFile(index, id));
            return (long)old["version"];
        }
    }

    /// <summary>
    /// The documents of the index (id, source), in the order of their ids.
    /// </summary>
    public List<KeyValuePair<string, JsonObject>> GetDocuments(string index)
    {
        lock (locker)
        {
            if (!Directory.Exists(DocFolder(index)))
            {
                return new List<KeyValuePair<string, JsonObject>>();
            }
            return Directory.GetFiles(DocFolder(index), "*.json")
                .Select(f => new KeyValuePair<string, JsonObject>(Encoding.UTF8.GetString(Convert.FromHexString(Path.GetFileNameWithoutExtension(f))), (JsonObject)Read(f)["source"]))
                .OrderBy(d => d.Key.Length).ThenBy(d => d.Key, StringComparer.Ordinal).ToList();
        }
    }

    private string IndexFile(string index) => Path.Combine(root, "indices", Encode(index) + ".json");

    private string DocFolder(string index) => Path.Combine(root, "docs", Encode(index));

    private string DocFile(string index, string id) => Path.Combine(DocFolder(index), Encode(id) + ".json");

    private static string Encode(string name) => Convert.ToHexString(Encoding.UTF8.GetBytes(name));

    private static JsonObject Read(string path) => File.Exists(path) ? JsonNode.Parse(File.ReadAllText(path)).AsObject() : null;

    private static void Write(string path, JsonObject value) => File.WriteAllText(path, value.ToJsonString());

    private static void Merge(JsonObject target, JsonObject source)
    {
        foreach (var pair in source)
        {
            if (pair.Value is JsonObject child && target[pair.Key] is JsonObject existing)
            {
                Merge(existing, child);
            }
            else
            {
                target[pair.Key] = pair.Value?.DeepClone();
            }
        }
    }
}
