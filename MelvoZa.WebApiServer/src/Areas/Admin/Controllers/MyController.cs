/*
 * Lets the signed-in user change their own password. One action returns the dialog view, and the
 * other posts the old and new passwords for the current account and answers with a JSON result.
 */
using MelvoZa.WebApiServer.Common;
using MelvoZa.WebApiServer.Models;
using Microsoft.AspNetCore.Mvc;

namespace MelvoZa.WebApiServer.Areas.Admin.Controllers
{
    /// <summary>
    /// 我的
    /// </summary>
    [Area("Admin")]
    public class MyController : Controller
    {
        public ActionResult MoidfyPasswordDialog()
        {
            return View();
        }
        [HttpPost]
        public ActionResult MoidfyPassword(string oldPassword, string newPassword)
        {
            var result = new ActionResultModel();
            try
            {
                WebUtilities.UserService.ChangePassword(WebUtilities.CurrentUserInfo.Account, oldPassword, newPassword, false);
                result.message = WebUtilities.CurrentUserSR.GetString("modifySucceed");
            }
            catch (MelvoZa.Dto.Org.Exceptions.OrganizationException e)
            {
                // Setting the provider first makes the error text come from the current user's
                // string resources; other exception types are not caught here.
                e.StringResouceProvider = WebUtilities.CurrentUserSR;
                result.message = e.Message;
                result.result = ActionResultType.error;
            }
            return Json(result);
        }
    }
}
