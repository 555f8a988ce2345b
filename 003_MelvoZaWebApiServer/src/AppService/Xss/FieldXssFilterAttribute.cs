using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Filters;
using System;
using System.Text.RegularExpressions;

namespace MelvoZa.AppService.Xss
{
    /// <summary>
    /// Refuses a request whose query or form values carry a script tag.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method)]
    public class FieldXssFilterAttribute : ActionFilterAttribute
    {
        private static readonly Regex XssPattern = new Regex(@"<\s*script\b", RegexOptions.IgnoreCase | RegexOptions.Compiled);

        public override void OnActionExecuting(ActionExecutingContext context)
        {
            var request = context.HttpContext.Request;
            foreach (var item in request.Query)
            {
                if (XssPattern.IsMatch(item.Value.ToString()))
                {
                    context.Result = new BadRequestObjectResult("illegal value: " + item.Key);
                    return;
                }
            }
            if (request.HasFormContentType)
            {
                foreach (var item in request.Form)
                {
                    if (XssPattern.IsMatch(item.Value.ToString()))
                    {
                        context.Result = new BadRequestObjectResult("illegal value: " + item.Key);
                        return;
                    }
                }
            }
        }
    }
}
