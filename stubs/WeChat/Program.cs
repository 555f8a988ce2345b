// Stand-in for the WeChat Work and DingTalk sign-in services: the user signs in at /connect/oauth2/authorize (here
// named by its userid), which sends the browser back to redirect_uri with a one-time code; the server then asks for an
// access token and for the user of the code. Unknown tokens and codes are refused with the services' error codes.
using System.Collections.Concurrent;

var app = WebApplication.CreateBuilder(args).Build();
var tokens = new ConcurrentDictionary<string, bool>();
var codes = new ConcurrentDictionary<string, string>();

string NewToken()
{
    string token = Guid.NewGuid().ToString("N");
    tokens[token] = true;
    return token;
}

IResult User(string token, string code, Func<string, object> answer)
{
    if (token == null || !tokens.ContainsKey(token))
    {
        return Results.Json(new { errcode = 40014, errmsg = "invalid access_token" });
    }
    return code != null && codes.TryRemove(code, out string userId) ? Results.Json(answer(userId)) : Results.Json(new { errcode = 40029, errmsg = "invalid code" });
}

app.MapGet("/connect/oauth2/authorize", (string redirect_uri, string state, string userid) =>
{
    string code = Guid.NewGuid().ToString("N");
    codes[code] = userid;
    return Results.Redirect(redirect_uri + (redirect_uri.Contains('?') ? "&" : "?") + "code=" + code + "&state=" + Uri.EscapeDataString(state ?? ""));
});
// WeChat Work
app.MapGet("/cgi-bin/gettoken", (string corpid, string corpsecret) => Results.Json(new { errcode = 0, errmsg = "ok", access_token = NewToken(), expires_in = 7200 }));
app.MapGet("/cgi-bin/user/getuserinfo", (string access_token, string code) => User(access_token, code, userId => new { errcode = 0, errmsg = "ok", UserId = userId, DeviceId = "" }));
app.MapGet("/cgi-bin/get_jsapi_ticket", (string access_token) => tokens.ContainsKey(access_token ?? "") ? Results.Json(new { errcode = 0, errmsg = "ok", ticket = Guid.NewGuid().ToString("N"), expires_in = 7200 }) : Results.Json(new { errcode = 40014, errmsg = "invalid access_token" }));
// DingTalk
app.MapGet("/gettoken", (string appkey, string appsecret) => Results.Json(new { errcode = 0, errmsg = "ok", access_token = NewToken(), expires_in = 7200 }));
app.MapGet("/user/getuserinfo", (string access_token, string code) => User(access_token, code, userId => new { errcode = 0, errmsg = "ok", userid = userId, deviceId = "", sys_level = 0 }));

app.Run();
