// Stand-in for the licence activation server: no licence is issued for this installation, so every activation
// request is refused (403, no signature). It listens on 127.0.0.1:8790 (or the "urls" setting):
//   GET /Support/OnlineActivateV4.aspx  ->  403, empty body
var builder = WebApplication.CreateBuilder(args);
if (string.IsNullOrEmpty(builder.Configuration["urls"]))
{
    builder.WebHost.UseUrls("http://127.0.0.1:8790");
}
var app = builder.Build();

app.MapGet("/Support/OnlineActivateV4.aspx", () => Results.StatusCode(403));

app.Run();
