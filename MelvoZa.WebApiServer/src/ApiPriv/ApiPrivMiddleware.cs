using MelvoZa.Website;
using Microsoft.AspNetCore.Http;
using System;
using System.Threading.Tasks;

namespace MelvoZa.WebApiServer.ApiPriv
{
    /// <summary>
    /// Lets calls of the SDK API (api/services/...) through only when the licence enables the SDK module; otherwise answers 403 "not licensed".
    /// </summary>
    public class ApiPrivMiddleware
    {
        private readonly RequestDelegate _next;

        public ApiPrivMiddleware(RequestDelegate next)
        {
            _next = next;
        }

        public async Task Invoke(HttpContext context)
        {
            if (context.Request.Path.StartsWithSegments("/api/services", StringComparison.OrdinalIgnoreCase))
            {
                var licInfo = WebsiteUtility.Instance.License;
                bool isLicensed = licInfo != null && licInfo.VerifiedOk && licInfo.EnabledModules.IndexOf("SDK", StringComparison.InvariantCulture) > -1;
                if (!isLicensed)
                {
                    context.Response.StatusCode = StatusCodes.Status403Forbidden;
                    context.Response.ContentType = "application/json";
                    await context.Response.WriteAsync("{\"result\":403,\"message\":\"not licensed\"}");
                    return;
                }
            }
            await _next(context);
        }
    }
}
