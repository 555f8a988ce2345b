/*
 * Base for the VDrive handlers: it exposes the current HTTP context and rebuilds the request's
 * full URL from its scheme, host, path and query string.
 */
using Microsoft.AspNetCore.Http;

namespace MelvoZa.Website.VDriveControls
{
    public class RichClientControl
    {
        public HttpContext Context
        {
            get
            {
                return Code_Expand.HttpContext.Current;
            }
        }

        public string GetRawUrl()
        {
            var context = Context;
            var url = context.Request.Scheme + "://" + context.Request.Host + context.Request.Path + context.Request.QueryString;
            return url;
        }
    }
}
