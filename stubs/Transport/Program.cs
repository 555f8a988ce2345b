// Stand-in for the transport service (setting TransportUrl of the program, 127.0.0.1:6261 here) that WebClient's
// GetZipProgress, GetDiffFileProgress and GetUpdateProgress ask with POST /WebCore (form: module, fun, pTaskId or
// upload). Here the program builds its zips itself, so the zip progress is handed on to its own
// /DownLoad/GetZipProgress (setting MainServerUrl, http://127.0.0.1 by default). It runs no diff packing and no
// update upload of its own, so any other task is unknown to it: {"result":-2,"pTaskId":...}.
using System.Text.Json.Nodes;

var builder = WebApplication.CreateBuilder(args);
if (string.IsNullOrEmpty(builder.Configuration["urls"]))
{
    builder.WebHost.UseUrls("http://127.0.0.1:6261");
}
var app = builder.Build();
var client = new HttpClient();
string mainServer = (builder.Configuration["MainServerUrl"] ?? "http://127.0.0.1").TrimEnd('/');

app.MapPost("/WebCore", async (HttpRequest request) =>
{
    var form = await request.ReadFormAsync();
    string taskId = form["pTaskId"];
    if (form["fun"] == "GetZipProgress")
    {
        var content = new FormUrlEncodedContent(new Dictionary<string, string> { ["pTaskId"] = taskId });
        var answer = await client.PostAsync(mainServer + "/DownLoad/GetZipProgress", content);
        return Results.Content(await answer.Content.ReadAsStringAsync(), "application/json");
    }
    return Results.Json(new JsonObject { ["result"] = -2, ["pTaskId"] = taskId });
});

app.Run();
