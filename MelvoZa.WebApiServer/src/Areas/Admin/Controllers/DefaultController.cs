/*
 * Serves the admin area's default page and a client sign-in action. Index calls
 * WebUtilities.ValidateSigned with the controller before it builds the view, and ClientSignIn
 * answers with a JSON object holding resultCode and user.
 */
using MelvoZa.WebApiServer.Common;
using Microsoft.AspNetCore.Mvc;

namespace MelvoZa.WebApiServer.Areas.Admin.Controllers
{
    /// <summary>
    /// Inherits OrgAdminController, so whatever that base adds applies to both actions.
    /// </summary>
    [Area("Admin")]
    public class DefaultController : OrgAdminController
    {
        // GET: Default
        public ActionResult Index()
        {
            WebUtilities.ValidateSigned(this);
            return View();
        }

        /// <summary>
        ///     客户端登录
        /// </summary>
        /// <param name="account"></param>
        /// <param name="password"></param>
        /// <param name="clientType"></param>
        /// <returns>JsonObject {resultCode, user}</returns>
        public ActionResult ClientSignIn(string account, string password, int clientType)
        {
            return Json(new {
                resultCode = 9,
                user = ""

            });
        }
    }
}
