using Microsoft.AspNetCore.Http;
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
            string key = FindScriptValue(context.HttpContext.Request);
            if (!string.IsNullOrEmpty(key))
            {
                context.Result = new BadRequestObjectResult("illegal value: " + key);
            }
        }

        /// <summary>
        /// The name of the first query or form value that carries a script tag; empty when there is none.
        /// </summary>
        public static string FindScriptValue(HttpRequest request)
        {
            foreach (var item in request.Query)
            {
                if (XssPattern.IsMatch(item.Value.ToString()))
                {
                    return item.Key;
                }
            }
            if (request.HasFormContentType)
            {
                foreach (var item in request.Form)
                {
                    if (XssPattern.IsMatch(item.Value.ToString()))
                    {
                        return item.Key;
                    }
                }
            }
            return string.Empty;
        }
    }
}
