/*
 * Preview context built from an HTTP request, which it keeps as Request.
 */
using Microsoft.AspNetCore.Http;

namespace MelvoZa.Website.Core.Preview
{
    public class PreviewDataHandle : PreviewHandle
    {

        public PreviewDataHandle(HttpRequest httpRequest)
        {
            this.Request = httpRequest;
        }
    }
}
