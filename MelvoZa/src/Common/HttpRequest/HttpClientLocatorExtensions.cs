using Microsoft.AspNetCore.Builder;

namespace MelvoZa.Common.HttpRequest
{
    /// <summary>
    /// Startup's hook that hands the app's services to HttpClientLocator.
    /// </summary>
    public static class HttpClientLocatorExtensions
    {
        public static IApplicationBuilder UseHttpClientLocator(this IApplicationBuilder app)
        {
            HttpClientLocator.ServiceProvider = app.ApplicationServices;
            return app;
        }
    }
}
