using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;

namespace Code_Expand
{
    /// <summary>
    /// Startup's hook that makes Code_Expand.HttpContext.Current answer the current request.
    /// </summary>
    public static class StaticHttpContextExtensions
    {
        /// <summary>
        /// Hands the registered IHttpContextAccessor to Code_Expand.HttpContext.
        /// </summary>
        public static IApplicationBuilder UseStaticHttpContext(this IApplicationBuilder app)
        {
            var accessor = app.ApplicationServices.GetRequiredService<IHttpContextAccessor>();
            HttpContext.Configure(accessor);
            return app;
        }
    }
}
