/*
 * Registers ThumbnailMiddleware in the ASP.NET Core pipeline through an IApplicationBuilder
 * extension method.
 */
using Microsoft.AspNetCore.Builder;

namespace MelvoZa.Website.Core
{
    public static class ThumbnailMiddlewareExtensions
    {
        public static IApplicationBuilder UseThumbnail(this IApplicationBuilder builder)
        {
            return builder.UseMiddleware<ThumbnailMiddleware>();
        }
    }
}
