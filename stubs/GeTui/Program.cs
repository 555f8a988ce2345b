// Stand-in for the GeTui push service that AndroidPushManage calls (setting GeTuiUrl): it listens on 127.0.0.1:8791
// (or the "urls" setting) and answers the two calls the program makes:
//   POST /v1/{appId}/auth_sign {sign, timestamp, appkey}: the sign must be the SHA-256 (hex) of appkey + timestamp +
//     the master secret of setting MASTERSECRET (the program's default when none is set); answers
//     {"result":"ok","auth_token":...}, else {"result":"sign_error"}.
//   POST /v1/{appId}/push_single with header authtoken (a token auth_sign handed out) and the push as JSON: keeps the
//     push as a file "<time>-<requestid>.json" of the folder of setting DataPath (./pushes when none) and answers
//     {"result":"ok","taskid":...,"status":"successed_offline"}; without a known token {"result":"not_auth"}.
using System.Collections.Concurrent;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;

var builder = WebApplication.CreateBuilder(args);
if (string.IsNullOrEmpty(builder.Configuration["urls"]))
{
    builder.WebHost.UseUrls("http://127.0.0.1:8791");
}
var app = builder.Build();
string masterSecret = app.Configuration["MASTERSECRET"] ?? "YOUR_GETUI_MASTERSECRET";
string folder = Path.GetFullPath(app.Configuration["DataPath"] ?? "pushes");
Directory.CreateDirectory(folder);
var tokens = new ConcurrentDictionary<string, string>();

app.MapPost("/v1/{appId}/auth_sign", async (string appId, HttpRequest request) =>
{
    JsonNode body = JsonNode.Parse(await new StreamReader(request.Body).ReadToEndAsync());
    string appKey = (string)body?["appkey"];
    string expected = Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(appKey + (string)body?["timestamp"] + masterSecret)));
    if (!string.Equals(expected, (string)body?["sign"], StringComparison.OrdinalIgnoreCase))
    {
        return Results.Json(new JsonObject { ["result"] = "sign_error" });
    }
    string token = Guid.NewGuid().ToString("N");
    tokens[token] = appId;
    return Results.Json(new JsonObject { ["result"] = "ok", ["auth_token"] = token });
});

app.MapPost("/v1/{appId}/push_single", async (string appId, HttpRequest request) =>
{
    string token = request.Headers["authtoken"];
    if (string.IsNullOrEmpty(token) || !tokens.TryGetValue(token, out string tokenAppId) || tokenAppId != appId)
    {
        return Results.Json(new JsonObject { ["result"] = "not_auth" });
    }
    string push = await new StreamReader(request.Body).ReadToEndAsync();
    string requestId = (string)JsonNode.Parse(push)?["requestid"] ?? Guid.NewGuid().ToString("N");
    await File.WriteAllTextAsync(Path.Combine(folder, DateTime.Now.ToString("yyyyMMddHHmmssfff") + "-" + requestId + ".json"), push);
    return Results.Json(new JsonObject { ["result"] = "ok", ["taskid"] = Guid.NewGuid().ToString("N"), ["status"] = "successed_offline" });
});

app.Run();
