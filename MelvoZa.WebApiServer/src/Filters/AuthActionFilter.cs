using MelvoZa.DynamicService;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Controllers;
using Microsoft.AspNetCore.Mvc.Filters;

namespace MelvoZa.WebApiServer.Filters
{
    /// <summary>
    /// Checks the token on the actions of the AppService controllers (the SDK API, api/services/...): the token comes
    /// from the query, the form or the "token" header and must belong to a signed-in user, else the answer is 401.
    /// The other controllers check their tokens themselves.
    /// </summary>
    public class AuthActionFilter : IActionFilter
    {
        public void OnActionExecuting(ActionExecutingContext context)
        {
            var descriptor = context.ActionDescriptor as ControllerActionDescriptor;
            if (descriptor == null || !descriptor.ControllerTypeInfo.Name.EndsWith(AppServiceConvention.Suffix))
            {
                return;
            }
            var request = context.HttpContext.Request;
            string token = request.Query["token"];
            if (string.IsNullOrEmpty(token) && request.HasFormContentType)
            {
                token = request.Form["token"];
            }
            if (string.IsNullOrEmpty(token))
            {
                token = request.Headers["token"];
            }
            if (string.IsNullOrEmpty(token) || OrgServiceFactory.AuthenticationService.GetAuthenticatedUser(token) == null)
            {
                context.Result = new JsonResult(new { result = 401, message = "token is missing or not valid" }) { StatusCode = 401 };
            }
        }

        /// <summary>
        /// An action that WebUtilities.ValidateFunctionPermission ended answers the redirect it set, and nothing else.
        /// </summary>
        public void OnActionExecuted(ActionExecutedContext context)
        {
            if (context.Exception is System.UnauthorizedAccessException && context.HttpContext.Response.StatusCode == 302)
            {
                context.ExceptionHandled = true;
                context.Result = new EmptyResult();
            }
        }
    }
}
