/*
 * Serves the admin page for clearing logs and the JSON action that clears them. Both Delete
 * actions check sign-in and then the log-delete function permission before doing anything else.
 * The POST action reads a JSON body holding log types and an end date, and deletes sign-in log
 * entries up to that date through the sign-in log service. A separate action lists the log type
 * values for a client-side picker.
 */
using MelvoZa.Dto.Org;
using MelvoZa.WebApiServer.Common;
using MelvoZa.WebApiServer.Models;
using Microsoft.AspNetCore.Mvc;
using Newtonsoft.Json;
using System.Linq;

namespace MelvoZa.WebApiServer.Areas.Admin.Controllers
{
    /// <summary>
    /// 日志
    /// </summary>
    [Area("Admin")]
    public class LogController : Controller
    {
        /// <summary>
        /// 清除日志
        /// </summary>
        /// <returns>ActionResult.</returns>
        public ActionResult Delete()
        {
            WebUtilities.ValidateSigned(this);
            WebUtilities.ValidateFunctionPermission(WebUtilities.LOG_DELETE_FUNCTION_CODE);

            ViewBag.FunctionCode = WebUtilities.LOG_DELETE_FUNCTION_CODE;

            return View();
        }
        [HttpPost]
        public JsonResult Delete(string json)
        {
            WebUtilities.ValidateSigned(this);
            WebUtilities.ValidateFunctionPermission(WebUtilities.LOG_DELETE_FUNCTION_CODE);

            ActionResultModel result = new ActionResultModel();
            try
            {
                var obj = JsonConvert.DeserializeObject<LogDeleteModel>(json);
                if (obj != null)
                {
                    // An empty type list deletes sign-in logs just as selecting that type does. A
                    // non-empty list without the sign-in type deletes nothing but still reports
                    // success below.
                    if (obj.logType.Count() > 0)
                    {
                        if (obj.logType.Contains(LogType.登录日志))
                        {
                            SignInLogSearchInfo searchInfo = new SignInLogSearchInfo
                            {
                                SignInEndDate = obj.endDate,
                            };
                            WebUtilities.SignInLogService.Delete(searchInfo);
                        }
                    }
                    else
                    {
                        SignInLogSearchInfo searchInfo = new SignInLogSearchInfo
                        {
                            SignInEndDate = obj.endDate,
                        };
                        WebUtilities.SignInLogService.Delete(searchInfo);
                    }
                    result.message = WebUtilities.CurrentUserSR.GetString("deleteSucceed");
                }
                else
                {
                    // A null result from deserializing, for example a body of just null, gets the
                    // failure message.
                    result.message = WebUtilities.CurrentUserSR.GetString("deleteUnSucceed");
                }
                
            }
            catch (MelvoZa.Dto.Org.Exceptions.OrganizationException e)
            {
                // The provider is set before Message is read, so the text comes from the current
                // user's string resources.
                e.StringResouceProvider = WebUtilities.CurrentUserSR;
                result.message = e.Message;
                result.result = ActionResultType.error;
            }
            return Json(result);
        }

        public JsonResult LogTypes()
        {
            // The enum entries are wrapped with "value" and "label" as the field names of each
            // item.
            var datas = EnumModel.CreateEnumModels(typeof(LogType));
            DojoDataModel result = new DojoDataModel("value", "label", datas);
            return Json(result);
        }
    }
}
