/*
 * Serves the admin pages and JSON endpoints for reading and changing the password strategy and the
 * login strategy. The two view actions check sign-in and function permission, then render a view
 * tagged with the function code. The get actions read the stored strategy from SystemManagement
 * and fall back to a default object when none is returned. The POST actions deserialize a JSON
 * string, store it under the current user's ID, and report success or a localized
 * OrganizationException message in an ActionResultModel.
 */
using System;
using Microsoft.AspNetCore.Mvc;
using Newtonsoft.Json;
using MelvoZa.Dto.Org;
using MelvoZa.WebApiServer.Common;
using MelvoZa.Website;
using MelvoZa.WebApiServer.Models;

namespace MelvoZa.WebApiServer.Areas.Admin.Controllers
{
    /// <summary>
    /// Admin-area controller; each action reaches strategy storage through the shared
    /// WebsiteUtility.Instance.SystemManagement.
    /// </summary>
    public class SetupController : OrgAdminController
    {
        public ActionResult Index()
        {
            // Sign-in is validated first, then the password-strategy function permission.
            WebUtilities.ValidateSigned(this);
            WebUtilities.ValidateFunctionPermission(WebUtilities.PASSWORD_STRATEGY_FUNCTION_CODE);
            // The view reads this code from ViewBag.
            ViewBag.FunctionCode = WebUtilities.PASSWORD_STRATEGY_FUNCTION_CODE;
            PasswordStrategy pwdInfo = null;
            WebsiteUtility.Instance.SystemManagement.GetPasswordStrategy(out pwdInfo);
            // When no strategy is stored, a default-constructed model is used so the view always
            // receives a model.
            MelvoZa.Dto.Org.PasswordStrategyWebApiModel model = pwdInfo != null ? new PasswordStrategyWebApiModel(pwdInfo) : new PasswordStrategyWebApiModel();
            return View(model);
        }

        public ActionResult LoginStrategy()
        {
            WebUtilities.ValidateSigned(this);
            WebUtilities.ValidateFunctionPermission(WebUtilities.LOGIN_STRATEGY_FUNCTION_CODE);
            ViewBag.FunctionCode = WebUtilities.LOGIN_STRATEGY_FUNCTION_CODE;
            return View();
        }

        /// <summary>
        /// 获取密碼策略
        /// </summary>
        public JsonResult GetPasswordStrategy()
        {
            PasswordStrategy pwdInfo = null;
            WebsiteUtility.Instance.SystemManagement.GetPasswordStrategy(out pwdInfo);
            // Same fallback as Index, but the model is returned as JSON.
            MelvoZa.Dto.Org.PasswordStrategyWebApiModel model = pwdInfo != null ? new PasswordStrategyWebApiModel(pwdInfo) : new PasswordStrategyWebApiModel();
            return Json(model);
        }

        /// <summary>
        /// 修改密码策略
        /// </summary>
        [HttpPost]
        public JsonResult SetPasswordStrategy(string json)
        {
            ActionResultModel result = new ActionResultModel();

            try
            {
                // Only OrganizationException is caught below, so a null or malformed json string
                // raises its deserialization exception out of this action.
                PasswordStrategyWebApiModel model = JsonConvert.DeserializeObject<PasswordStrategyWebApiModel>(json);
                // Fields are copied one by one, so a new model field needs its own line here.
                PasswordStrategy passwordStrategy=new PasswordStrategy();
                passwordStrategy.AllowTryTimes = model.allowTryTimes;
                passwordStrategy.Complicated = model.complicated;
                passwordStrategy.DefaultPassword = model.defaultPassword;
                passwordStrategy.InvalidNotifyDays = model.invalidNotifyDays;
                passwordStrategy.IsForcedModify = model.isForcedModify;
                passwordStrategy.Length = model.length;
                passwordStrategy.ValidDays = model.validDays;

                // The current user's ID is passed along with the new strategy.
                WebsiteUtility.Instance.SystemManagement.SetPasswordStrategy(WebsiteUtility.CurrentUserInfo.ID,passwordStrategy);

                // The result type keeps its default value; only the message is set.
                result.message = WebUtilities.CurrentUserSR.GetString("setupSucceed");
            }
            catch (MelvoZa.Dto.Org.Exceptions.OrganizationException ex)
            {
                // The provider is set before Message is read, so the text comes from the current
                // user's string resources.
                ex.StringResouceProvider = WebUtilities.CurrentUserSR;
                result.result = ActionResultType.error;
                result.message = ex.Message;
            }

            return Json(result);
        }

        /// <summary>
        /// 获取登陆策略
        /// </summary>
        public JsonResult GetLoginStrategy()
        {
            LoginStrategyInfo strategy = null;
            WebsiteUtility.Instance.SystemManagement.GetLoginStrategy(out strategy);
            if (strategy == null)
            {
                // A missing login strategy becomes a default LoginStrategyInfo before it is
                // wrapped.
                strategy = new LoginStrategyInfo();
            }

            LoginStrategyModel model = new LoginStrategyModel(strategy);
            return Json(model);
        }

        /// <summary>
        /// 修改登陆策略
        /// </summary>
        [HttpPost]
        public JsonResult SetLoginStrategy(string json)
        {
            ActionResultModel result = new ActionResultModel();

            try
            {
                LoginStrategyModel model = JsonConvert.DeserializeObject<LoginStrategyModel>(json);
                // Map converts the posted model into the type SystemManagement stores.
                WebsiteUtility.Instance.SystemManagement.SetLoginStrategy(WebsiteUtility.CurrentUserInfo.ID, model.Map());

                result.message = WebUtilities.CurrentUserSR.GetString("setupSucceed");
            }
            catch (MelvoZa.Dto.Org.Exceptions.OrganizationException ex)
            {
                ex.StringResouceProvider = WebUtilities.CurrentUserSR;
                result.result = ActionResultType.error;
                result.message = ex.Message;
            }

            // Both the success and the error path return the same result shape.
            return Json(result);
        }
    }
}
