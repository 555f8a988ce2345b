/*
 * Switches the interface language for the current session in two ways: a GET action that
 * redirects, and an AJAX action that answers with a small JSON status string. Both write the
 * chosen language to WebUtilities.CurrentUserLang. When a user is logged in, both also save it
 * through UserService.ChangeUserLang. ChangeLanguage also rewrites the redirect target so that it
 * carries the new lang query parameter before it redirects.
 */
using System;
using System.Text.RegularExpressions;
using MelvoZa.WebApiServer.Controllers;
using MelvoZa.Dto.Org;
using MelvoZa.Website;
using MelvoZa.Dto;
using MelvoZa.WebApiServer.Common;
using Microsoft.AspNetCore.Mvc;
using System.Runtime.Serialization.Json;
using MelvoZa.WebApiServer.Models;

namespace MelvoZa.WebApiServer.Areas.Api.Controllers
{
    [Area("Api")]
    public class CurrentUserController : Controller
    {
        public IActionResult Index()
        {
            return View();
        }
        
        /// <summary>
        /// 切换当前语言
        /// </summary>
        /// <param name="token">身份验证</param>
        /// <param name="lang">语言</param>
        /// <param name="redirectUrl">跳转URL</param>
        /// <returns></returns>
        [HttpGet]
        public ActionResult ChangeLanguage(string token, string lang, string redirectUrl)
        {
            string langvalue = lang;
            WebUtilities.CurrentUserLang = langvalue; // 设置当前语言
            if (WebUtilities.CurrentUserInfo != null)
            {
                // 重置用户语言设置
                WebUtilities.UserService.ChangeUserLang(WebUtilities.CurrentUserInfo.ID, lang);
            }
            string nUrl = redirectUrl;
            string regEx = @"(http|https)://";
            Regex reg = new Regex(regEx);
            bool isHttp = reg.IsMatch(redirectUrl);
            // EDoc2BaseUrl is a comma-separated list. An empty entry, as in "a,,b", becomes an
            // empty string that every URL starts with. Once the loop reaches it, nUrl becomes
            // empty and the default page is used instead.
            var domains = WebUtilities.EDoc2BaseUrl.IsNotNullOrEmpty() ? WebUtilities.EDoc2BaseUrl.Split(',') : null;
            if (domains != null && isHttp)
            {
                foreach (var _domain in domains)
                {
                    if (redirectUrl.StartsWith(_domain, StringComparison.OrdinalIgnoreCase))
                    {
                        nUrl = _domain;
                        break;
                    }
                }
            }
            if (isHttp)
            {
                if (string.IsNullOrEmpty(nUrl))
                {
                    redirectUrl = WebUtilities.LoginRedirectDefaultPageUrl;
                }
                else
                {
                    redirectUrl = nUrl;
                }
            }

            // Every lang=value pair, up to the next & or #, gets the new value: /p?a=1&lang=en#t
            // becomes /p?a=1&lang=zh#t. If there is no such pair, lang is appended with ? or &,
            // depending on whether a query string already exists.
            Regex langReg = new Regex("lang[ ]*=[^&#]*", RegexOptions.IgnoreCase);
            if (langReg.IsMatch(redirectUrl))
            {
                redirectUrl = langReg.Replace(redirectUrl, "lang=" + langvalue);
            }
            else
            {
                // 无参数
                if (redirectUrl.IndexOf("?") > -1)
                {
                    redirectUrl = redirectUrl + "&lang=" + langvalue;
                }
                else
                {
                    redirectUrl = redirectUrl + "?lang=" + langvalue;
                }
            }

            WebUtilities.CurrentUserLang = langvalue; // 设置当前语言
            redirectUrl = WebUtilities.RetuenUrlAndVerification(redirectUrl, WebUtilities.LoginRedirectDefaultPageUrl);
            return Redirect(redirectUrl);
        }

        /// <summary>
        /// Unlike ChangeLanguage, this changes the session language only for a logged-in user, and
        /// it clears the top-node document cache afterwards. Any exception from these calls is
        /// turned into the fail status rather than thrown.
        /// </summary>
        public string AjaxChangeLanguage(string lang)
        {
            string msg = "";
            try
            {
                if (WebUtilities.CurrentUserInfo != null)
                {
                    // 重置用户语言设置
                    WebUtilities.UserService.ChangeUserLang(WebUtilities.CurrentUserInfo.ID, lang);
                    //更新当前账户缓存的语言
                    WebUtilities.CurrentUserLang = lang;
                    WebsiteUtility.ClearDocumentTopNodeCache();
                    // Doubled braces are string.Format escapes, so the reply reads {"status":"N"},
                    // with the numeric Status value written as a quoted string.
                    msg = string.Format("{{\"status\":\"{0}\"}}", (int)Status.allok);
                }
                else
                {
                    msg = string.Format("{{\"status\":\"{0}\"}}", (int)Status.nologin);
                }
            }
            catch (Exception)
            {
                msg = string.Format("{{\"status\":\"{0}\"}}", (int)Status.fail);
            }

            return msg;
        }
    }
}
