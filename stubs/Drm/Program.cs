// Stand-in for the DRM encryption engine that PublishController.Index packs a file sent out encrypted with (settings
// EncryptInfo:Name "Drm" and EncryptInfo:Uri of the program): it listens on 127.0.0.1:8793 (or the "urls" setting)
// and answers the two calls the program makes:
//   POST /api/package (multipart form: the file as "file" and the package's fields "package.*"; headers username and
//     password): keeps the package as a folder "<id>" of the folder of setting DataPath (./packages when none), with
//     the file under its name and "package.json" ({"fileName", "username", "fields": {name: [values]}}), and answers
//     the package's address, http://<host>/api/package/<id>, as text.
//   GET /api/package/<id> (DownLoadController.DownLoadSecFile): answers the package's file as it was sent, 404 for an
//     unknown package.
using System.Text.Json.Nodes;

var builder = WebApplication.CreateBuilder(args);
if (string.IsNullOrEmpty(builder.Configuration["urls"]))
{
    builder.WebHost.UseUrls("http://127.0.0.1:8793");
}
var app = builder.Build();
string folder = Path.GetFullPath(app.Configuration["DataPath"] ?? "packages");

app.MapPost("/api/package", async (HttpRequest request) =>
{
    var form = await request.ReadFormAsync();
    IFormFile file = form.Files["file"];
    string id = Guid.NewGuid().ToString("N");
    string package = Path.Combine(folder, id);
    Directory.CreateDirectory(package);
    using (var stream = File.Create(Path.Combine(package, Path.GetFileName(file.FileName))))
    {
        await file.CopyToAsync(stream);
    }
    var fields = new JsonObject();
    foreach (var field in form)
    {
        fields[field.Key] = new JsonArray(field.Value.Select(v => (JsonNode)v).ToArray());
    }
    var record = new JsonObject { ["fileName"] = file.FileName, ["username"] = (string)request.Headers["username"], ["fields"] = fields };
    await File.WriteAllTextAsync(Path.Combine(package, "package.json"), record.ToJsonString());
    return Results.Text($"{request.Scheme}://{request.Host}/api/package/{id}");
});

app.MapGet("/api/package/{id}", (string id) =>
{
    string package = Path.Combine(folder, Path.GetFileName(id));
    string file = Directory.Exists(package) ? Directory.GetFiles(package).FirstOrDefault(f => Path.GetFileName(f) != "package.json") : null;
    return file == null ? Results.NotFound() : Results.File(file, "application/octet-stream");
});

app.Run();
