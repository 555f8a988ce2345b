/*
 * An MVC action filter that, unless the DisablePreviewReferer environment variable reads as true,
 * rejects requests marked as browser platform 1 whose Referer lacks "preview". The platform value
 * comes from the query string first, then the cookie. A rejected request gets a plain "request
 * invalid!" content result instead of running the action. Any exception during the check is logged
 * and also rejects the request.
 */
using MelvoZa.Package.Log;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Filters;
using Microsoft.Extensions.Primitives;
using System;
using System.Linq;

namespace MelvoZa.Website.Core.Preview
{
    /// <summary>
    /// PreviewFileStream控制器过滤
    /// 过滤掉非Edoc2Client的浏览器访问
    /// </summary>
    public class PreviewFileStreamFilterAttribute : Microsoft.AspNetCore.Mvc.Filters.ActionFilterAttribute
    {
        public override void OnActionExecuted(ActionExecutedContext context)
        {
        }

        public override void OnActionExecuting(ActionExecutingContext context)
        {
            try
            {
                var disable = Environment.GetEnvironmentVariable("DisablePreviewReferer");
                // Convert.ToBoolean accepts only "true" or "false" in any case, so a value such as
                // "1" throws and ends in the catch block's rejection.
                if (string.IsNullOrEmpty(disable) || !Convert.ToBoolean(disable))
                {
                    var request = context.HttpContext.Request;

                    //过滤掉非Edoc2Client的浏览器访问
                    //判断浏览器来源，只有Client才能下载
                    StringValues browserPlatform = request.Query["browserPlatform"];
                    if (string.IsNullOrEmpty(browserPlatform))
                    {
                        browserPlatform = request.Cookies["browserPlatform"];
                    }

                    // Missing, non-numeric or other platform values skip the Referer check and
                    // pass through.
                    if (int.TryParse(browserPlatform, out var bp) && bp == 1)
                    {
                        //如果是Edoc2Client的浏览器那么判断请求来源，必须为Client自有的Preview页面才被接受
                        var previewReferer = request.Headers["Referer"].FirstOrDefault()?.ToLowerInvariant();
                        if (previewReferer == null || !previewReferer.Contains("preview", StringComparison.OrdinalIgnoreCase))
                        {
                            // Assigning Result short-circuits the pipeline so the action never
                            // runs.
                            context.Result = new ContentResult { Content = "request invalid!" };
                            return;
                        }
                    }
                }


                base.OnActionExecuting(context);
            }
            catch (Exception ex)
            {
                LogManager.Error("PreviewFileStreamFilterAttribute.OnActionExecuting()", ex.Message + "\n" + ex.StackTrace);

                context.Result = new ContentResult { Content = "request invalid!" };
            }
        }
    }
}
