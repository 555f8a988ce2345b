/*
 * Answers any request whose path begins with /favicon.ico with an image taken from the instance
 * configuration, and hands every other request to the next middleware unchanged. The image key
 * depends on WebsiteUtility.versionType: "indrive", compared without regard to case, selects
 * TopLogoIndrive, and any other value selects TopLogo.
 */
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using System.Threading.Tasks;

namespace MelvoZa.Website.Core
{
    public static class FaviconMiddlewareExtensions
    {
        public static IApplicationBuilder UseFavicon(this IApplicationBuilder builder)
        {
            return builder.UseMiddleware<FaviconMiddleware>();
        }
    }

    public class FaviconMiddleware
    {
        private readonly RequestDelegate _next;

        public FaviconMiddleware(RequestDelegate next)
        {
            _next = next;
        }

        public async Task Invoke(HttpContext context)
        {

            var path = context.Request.Path;

            if (path.ToString().StartsWith("/favicon.ico"))
            {
                byte[] debytes = null;
                if (WebsiteUtility.versionType.ToLower() == "indrive")
                {
                    WebsiteUtility.Instance.EDoc2Managers.EDoc2InstanceConfigurationManager.GetConfigImage("TopLogoIndrive", ref debytes);
                }
                else
                {
                    WebsiteUtility.Instance.EDoc2Managers.EDoc2InstanceConfigurationManager.GetConfigImage("TopLogo", ref debytes);
                }
                // The response ends here: the bytes are written and flushed and _next is not
                // called, so later middleware never sees favicon requests.
                context.Response.ContentType = "image/x-icon";
                context.Response.Body.Write(debytes,0, debytes.Length);
                context.Response.Body.Flush();
            }
            else
            {
                await _next(context);
            }
        }
    }
}
