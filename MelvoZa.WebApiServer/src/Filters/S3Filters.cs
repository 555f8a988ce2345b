using MelvoZa.S3;
using MelvoZa.S3.Helper;
using MelvoZa.S3.Model;
using MelvoZa.Website;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Filters;
using System.Net;

namespace MelvoZa.WebApiServer.Filters
{
    /// <summary>
    /// Lets through the S3 requests of a signed-in user (the "token" header); the others are answered AccessDenied.
    /// </summary>
    public class S3ApiFilerAttribute : ActionFilterAttribute
    {
        public override void OnActionExecuting(ActionExecutingContext context)
        {
            string token = context.HttpContext.Request.Headers["token"];
            if (string.IsNullOrEmpty(token) || !WebsiteUtility.Instance.OrgnizationManagement.IsLogin(token))
            {
                context.Result = S3Error(context, S3ErrorCode.AccessDenied, HttpStatusCode.Forbidden, "Access Denied");
            }
        }

        internal static ObjectResult S3Error(ActionExecutingContext context, S3ErrorCode code, HttpStatusCode statusCode, string message)
        {
            var error = new S3ErrorResult { Code = code.ToString(), Message = message, RequestId = context.HttpContext.TraceIdentifier, Resource = context.HttpContext.Request.Path };
            return new ObjectResult(error.XmlSerialize()) { StatusCode = (int)statusCode };
        }
    }

    /// <summary>
    /// The buckets are PublicRoot and PersonalRoot; another bucket is answered NoSuchBucket.
    /// </summary>
    public class S3BucketFilerAttribute : ActionFilterAttribute
    {
        public override void OnActionExecuting(ActionExecutingContext context)
        {
            string bucketName = context.RouteData.Values["bucketName"] as string;
            if (bucketName != S3Service.PublicRoot && bucketName != S3Service.PersonalRoot)
            {
                context.Result = S3ApiFilerAttribute.S3Error(context, S3ErrorCode.NoSuchBucket, HttpStatusCode.NotFound, "The specified bucket does not exist");
            }
        }
    }
}
