using Microsoft.AspNetCore.Builder;

namespace MelvoZa.WebApiServer.ApiPriv
{
    /// <summary>
    /// Startup's hook of the SDK API's licence check.
    /// </summary>
    public static class ApiPrivExtensions
    {
        public static IApplicationBuilder UseApiPriv(this IApplicationBuilder app)
        {
            return app.UseMiddleware<ApiPrivMiddleware>();
        }
    }
}
