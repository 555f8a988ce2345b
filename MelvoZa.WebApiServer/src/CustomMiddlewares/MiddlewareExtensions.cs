/*
 * Adds the swagger.json file-caching middleware to the pipeline at the point where this extension
 * is called.
 */
using Microsoft.AspNetCore.Builder;

namespace MelvoZa.WebApiServer.CustomMiddlewares
{
    public static class MiddlewareExtensions
    {
        public static IApplicationBuilder UseCacheSwaggerFileMiddleware(
            this IApplicationBuilder builder)
        {
            return builder.UseMiddleware<CacheSwaggerFileMiddleware>();
        }
    }
}
