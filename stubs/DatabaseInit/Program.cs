// Stand-in for the database-init service: the program itself creates and updates its schema at start, so this
// service has nothing to prepare and reports every module's database as ready. It listens on 127.0.0.1:8785
// (or the "urls" setting) and answers the state query of NodeStateHttpNotify:
//   GET /notify?moduleId={id}  ->  200 {"moduleId": id, "state": "available"}
// A query without moduleId answers 400.
using System.Text.Json.Nodes;

var builder = WebApplication.CreateBuilder(args);
if (string.IsNullOrEmpty(builder.Configuration["urls"]))
{
    builder.WebHost.UseUrls("http://127.0.0.1:8785");
}
var app = builder.Build();

app.MapGet("/notify", (string moduleId) =>
{
    if (string.IsNullOrEmpty(moduleId))
    {
        return Results.Json(new JsonObject { ["error"] = "moduleId is required" }, statusCode: 400);
    }
    return Results.Json(new JsonObject { ["moduleId"] = moduleId, ["state"] = "available" });
});

app.Run();
