/*
 * An MVC controller for the sign-in, sign-up and password-recovery pages. Most GET actions fill
 * ViewBag with branding and license values and render a view. Password recovery has two flows. The
 * first keeps a RetrievePasswordModel under "rp" plus the email in OrganizationCacheManager
 * (SendRpValidateCode, then FPasswordValidate and FindPassword). The second chains one-time keys
 * through retrievePasswordCache: FindUserByAccountOrEmail, SendFindPassWordValidateCode,
 * VerificationValidateCode and FindChangePassWord, in that order. Each step consumes the key that
 * the step before it returned.
 */
using MelvoZa;
using MelvoZa.Common;
using MelvoZa.Common.Cache;
using MelvoZa.Common.Cache.CacheDependency;
using MelvoZa.Common.Validate;
using MelvoZa.Dto.Common;
using MelvoZa.Dto.Org;
using MelvoZa.Dto.Org.Exceptions;
using MelvoZa.Dto.Org.Remoting;
using MelvoZa.Dto.Org.Remoting.ArgumentModel;
using MelvoZa.WebApiServer.Common;
using MelvoZa.WebApiServer.Controllers;
using MelvoZa.WebApiServer.Models;
using MelvoZa.Website;
using Jalravo;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Collections.Concurrent;
using MelvoZa.Package.Log;

namespace Jalravo.Organization.Web.Controllers
{
    public class PassportController : BaseController
    {
        private IHttpContextAccessor _accessor;

        /// <summary>
        /// Holds the keys of the key-based recovery flow. A plain 32-hex key maps to the user's
        /// email for 30 minutes. An "rp"-prefixed key maps to a mailed code for
        /// WebUtilities.ExpiredSeconds. A post-verification key maps to the user ID for 30 minutes.
        /// Lookups go by key only, so each step's key must be passed to the next.
        /// </summary>
        protected EDoc2CacheManager retrievePasswordCache = new EDoc2CacheManager(
        new CacheConfig { CacheName = "retrievePasswordCache", Appendonly = true, EnableCSC = true });
        /// <summary>
        /// The accessor is only stored here.
        /// </summary>
        public PassportController(IHttpContextAccessor accessor)
        {
            _accessor = accessor;
        }

        public ActionResult MailTemplate()
        {
            return View();
        }

        public ActionResult Index()
        {
            return View();
        }

        /// <summary>
        /// 帮助系统跳转页面
        /// </summary>
        /// <returns></returns>
        public ActionResult Activate()
        {
            return View();
        }

        /// <summary>
        /// 客户端下载
        /// </summary>
        /// <returns></returns>
        public ActionResult ClientDownload()
        {
            // Each flag is true when the license's EnabledModules contains the module name.
            // IndexOf is used as a contains test, so -1 means the module is absent.
            MelvoZa.Dto.LicenseInfo licenseInfo = WebUtilities.LicenseInfo;
            if (licenseInfo.EnabledModules.IndexOf("CloudAttachment") > -1)
            {
                ViewBag.isLicOutlook = true;
            }
            else
            {
                ViewBag.isLicOutlook = false;
            }
            ViewBag.isLicVDrive = (licenseInfo.EnabledModules.IndexOf("ClientVDriver") > -1);
            ViewBag.token = WebUtilities.CurrentToken;
            ViewBag.windowwidth = WebUtilities.ClientWindowwidth;
            return View();
        }

        /// <summary>
        /// 发送邮箱验证码
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public JsonResult SendValidateCode(TenantRegisterModel model)
        {
            // The result is a fresh ResultMessage and no code is sent, so the response reflects
            // only that object's default Successed and Message values.
            ResultMessage result = new ResultMessage();
            return OperationJsonResult(result.Successed, result.Successed ? "验证码发送成功" : result.Message, StateCode.Exception);
        }

        [HttpPost]
        public JsonResult IdentificationCode(string code)
        {
            var state = CheckIdentificationCode(code);
            // On failure the message comes from the user's string resources and the state code is
            // StateCode.Exception; on success the message is empty.
            return OperationJsonResult(state, state ? string.Empty : WebUtilities.CurrentUserSR.GetString("ex_validateCodeError"), StateCode.Exception);
        }

        private bool CheckIdentificationCode(string code)
        {
            // The comparison is against the session value "LoginValidateImage" and ignores case,
            // so "AbC1" matches "abc1". It returns false when the session has no value or the code
            // is null or empty.
            if (GetSessionCache("LoginValidateImage") == null || string.IsNullOrEmpty(code) || !code.Equals(GetSessionCache("LoginValidateImage"), StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// 包装跳转地址，将Token添加地址后面，主要用于跳转到顶级域名后，Token丢失了问题
        /// </summary>
        /// <param name="url"></param>
        /// <param name="token"></param>
        /// <returns></returns>
        public string WrapUrlWithToken(string url, string token)
        {
            // The token is URL-encoded first, so characters such as '&' or '#' in it cannot split
            // the query.
            token = WebUtility.UrlEncode(token);

            // The pattern matches "token" followed by optional spaces, '=' and the value up to the
            // next '&' or '#'. Replace therefore rewrites every existing token value in place
            // instead of adding a second one.
            Regex tokenReg = new Regex("token[ ]*=[^&#]*", RegexOptions.IgnoreCase);
            if (tokenReg.IsMatch(url))
            {
                url = tokenReg.Replace(url, "token=" + token);
            }
            else
            {
                if (url.IndexOf("?", StringComparison.Ordinal) > -1)
                {
                    if (url.IndexOf("#") > -1)
                    {
                        url = url.Insert(url.IndexOf("#", StringComparison.Ordinal), "&token=" + token);
                    }
                    else
                    {
                        url = url + "&token=" + token;
                    }
                }
                else
                {
                    if (url.IndexOf("#") > -1)
                    {
                        url = url.Insert(url.IndexOf("#"), "?token=" + token);
                    }
                    else
                    {
                        url = url + "?token=" + token;
                    }
                }
            }
            // An existing lng value is overwritten with the current user language. Otherwise
            // "&lng=" is appended only when the login page stored a non-empty "urllng" in the
            // session.
            Regex lngReg = new Regex("lng[ ]*=[^&#]*", RegexOptions.IgnoreCase);
            if (lngReg.IsMatch(url))
            {
                url = lngReg.Replace(url, "lng=" + WebUtilities.CurrentUserLang);
            }
            else
            {
                var lngStr = GetSessionCache("urllng");
                if (!string.IsNullOrEmpty(lngStr))
                {
                    url = url + "&lng=" + WebUtilities.CurrentUserLang;
                }
            }
            return url;
        }

        [HttpGet]
        public ActionResult Signup()
        {
            ViewBag.LoginLogo = WebUtilities.LoginLogo;
            ViewBag.ProductLogo = WebUtilities.ProductLogo;
            ViewBag.LoginBackground = WebUtilities.LoginBackground;
            ViewBag.ProductName = WebUtilities.ProductName;
            return View("Signup");
        }

        [HttpPost]
        public ActionResult Signup(TenantRegisterModel model)
        {
            OperationResult result = new OperationResult();
            return OperationJsonResult(result);
        }

        public ActionResult Step2()
        {
            ViewBag.LoginLogo = WebUtilities.LoginLogo;
            ViewBag.ProductLogo = WebUtilities.ProductLogo;
            ViewBag.LoginBackground = WebUtilities.LoginBackground;
            ViewBag.ProductName = WebUtilities.ProductName;
            return View("Step2");
        }

        [HttpPost]
        public ActionResult Step2(TenantRegisterModel model)
        {
            ViewBag.LoginLogo = WebUtilities.LoginLogo;
            ViewBag.ProductLogo = WebUtilities.ProductLogo;
            ViewBag.LoginBackground = WebUtilities.LoginBackground;
            ViewBag.ProductName = WebUtilities.ProductName;
            // This always answers with a failed OperationResult with code 1 and a fixed message;
            // the model is not read.
            return OperationJsonResult(new OperationResult() { successed = false, code = 1, msg = "发生异常,未知错误" });
        }

        public ActionResult Step3(string token)
        {
            // The token from the query string becomes the current token before the view renders.
            WebUtilities.CurrentToken = token;
            ViewBag.LoginLogo = WebUtilities.LoginLogo;
            ViewBag.ProductLogo = WebUtilities.ProductLogo;
            ViewBag.LoginBackground = WebUtilities.LoginBackground;
            ViewBag.ProductName = WebUtilities.ProductName;
            return View();
        }

        public ActionResult CheckDomainUnique(string domainName)
        {
            var isUnique = false;
            // This always returns false; domainName is not examined.
            return new JsonResult(isUnique);
        }

        /// <summary>
        /// 显示登录页面
        /// </summary>
        /// <returns></returns>
        public ActionResult Login(string id, string accountType)
        {
            ViewBag.productName = WebUtilities.ProductName;
            ViewBag.LoginLogo = WebUtilities.LoginLogo;
            ViewBag.ProductLogo = WebUtilities.ProductLogo;
            ViewBag.LoginBackground = WebUtilities.LoginBackground;
            ViewBag.ProductName = WebUtilities.ProductName;
            // Opening the login page clears any current token. It also assigns a new GUID as
            // RequestClientId when the request has none.
            WebUtilities.CurrentToken = string.Empty;
            ViewBag.windowwidth = WebUtilities.ClientWindowwidth;
            if (string.IsNullOrEmpty(WebUtilities.RequestClientId))
            {
                WebUtilities.RequestClientId = Guid.NewGuid().ToString();
            }
            var lang = Request.Query["lang"];
            var returnUrl = Request.Query["returnUrl"];
            if (!string.IsNullOrEmpty(lang) && !string.IsNullOrEmpty(returnUrl))
            {
                // The lang value is appended to returnUrl when both are present. For example,
                // "/home" with lang "en" becomes "/home?lang=en", and "/home?a=1" becomes
                // "/home?a=1&lang=en". The check is "> 0", so a '?' at position 0 still gets a
                // second '?'.
                returnUrl = returnUrl.ToString().IndexOf("?", StringComparison.Ordinal) > 0 ? string.Format("{0}&lang={1}", returnUrl, lang) : string.Format("{0}?lang={1}", returnUrl, lang);
            }
            if (!string.IsNullOrEmpty(lang))
            {
                // "urllng" is always written, as empty when no lang was given, because
                // WrapUrlWithToken appends lng only when this session value is non-empty.
                SetSessionCache("urllng", lang);
            }
            else
            {
                SetSessionCache("urllng", string.Empty);
            }
            // The verified returnUrl is kept in the session under "returnUrl", with
            // LoginRedirectDefaultPageUrl passed as the default.
            returnUrl = WebUtilities.RetuenUrlAndVerification(returnUrl, WebUtilities.LoginRedirectDefaultPageUrl);
            SetSessionCache("returnUrl", returnUrl);
            //Request.Cookies无法遍历赋值
            if (Request.Cookies["account"] != null)
            {
                ViewBag.Account = Request.Cookies["account"];
            }
            if (Request.Cookies["RememberMe"] != null)
            {
                // A cookie that does not parse as a boolean leaves rememberMe false, because
                // TryParse sets its out value to false on failure.
                Boolean.TryParse(Request.Cookies["RememberMe"], out bool rememberMe);
                ViewBag.RememberMe = rememberMe;
            }
            else
            {
                ViewBag.RememberMe = false;
            }
            return View("Login");
        }

        [HttpPost]
        public ActionResult Login(AccountLoginModel model)
        {
            // Both POST login actions delegate to DomainLogin. Only doLogin passes false for
            // isSetCookies, and neither passes authentication info.
            return DomainLogin(null);
        }

        [HttpPost]
        public ActionResult doLogin(string clientId, int tenantId)
        {
            return DomainLogin(null, false);
        }

        private ActionResult DomainLogin(AuthenticationInfo authenticationInfo, bool isSetCookies = true)
        {
            // The answer is a new OperationResult serialized as JSON; neither parameter is read.
            OperationResult result = new OperationResult();
            return OperationJsonResult(result);
        }


        /// <summary>
        /// 登陆界面改名字实时判断是否改的名字存在不
        /// </summary>
        /// <param name="loginName"></param>
        /// <returns></returns>
        [HttpPost]
        public ActionResult FindLoginName(string loginName)
        {
            var userObject = WebUtilities.UserService.GetUserByAccount(loginName);
            // An unknown login name renders the FindPassword view with an error message. A known
            // one returns JSON with userObject set to true.
            if (userObject == null)
            {
                ViewBag.ErrorMessage = WebUtilities.CurrentUserSR.GetString("passwordMustBeConsistent");
                return View("FindPassword", loginName);
            }
            return new JsonResult(new { userObject = true });
        }

        /// <summary>
        /// Removes query parameters whose names start with "token", "tkn", "lng" or "lang", and
        /// keeps the path and the other parameters in order. For example,
        /// "/a?token=1&amp;x=2&amp;lang=en" becomes "/a?x=2". The match is by prefix and is
        /// case-sensitive, so "tokens=5" is removed too but "Token=5" is kept.
        /// </summary>
        private string FilterTokenAndLng(string sQuerys)
        {
            if (string.IsNullOrEmpty(sQuerys))
            {
                return "";
            }
            int index = sQuerys.IndexOf('?');
            if (index < 0)
            {
                return sQuerys;
            }
            StringBuilder sb = new StringBuilder();
            sb.Append(sQuerys.Substring(0, index));
            string queryp = sQuerys.Substring(index + 1);
            string[] querys = queryp.Split('&');
            if (querys == null || querys.Length == 0)
            {
                return sQuerys;
            }
            bool isFirstp = true;
            foreach (string q in querys)
            {
                if (!q.StartsWith("token", StringComparison.Ordinal) && !q.StartsWith("tkn", StringComparison.Ordinal) && !q.StartsWith("lng", StringComparison.Ordinal) && !q.StartsWith("lang", StringComparison.Ordinal))
                {
                    if (isFirstp)
                    {
                        // The first kept parameter gets '?' and later ones get '&'. If every
                        // parameter is removed, only the path is left.
                        sb.Append("?");
                        isFirstp = false;
                    }
                    else
                    {
                        sb.Append("&");
                    }
                    sb.Append(q);
                }
            }
            return sb.ToString();
        }

        public ActionResult FindPassword()
        {
            ViewBag.LoginLogo = WebUtilities.LoginLogo;
            ViewBag.ProductLogo = WebUtilities.ProductLogo;
            ViewBag.LoginBackground = WebUtilities.LoginBackground;
            ViewBag.ProductName = WebUtilities.ProductName;
            ViewBag.LoginUrl = WebsiteUtility.InstanceConfig.LoginPageUrl;
            int _result = 0;
            MelvoZa.Dto.Org.PasswordStrategy _strategy;
            _result = WebsiteUtility.Instance.OrgnizationManagement.GetUserPwdStrategy(out _strategy);
            // Only the length from the organization password strategy goes to the view as the
            // minimum password length.
            ViewBag.passwordminlength = _strategy.Length;
            return View("FindPassword");
        }

        [HttpPost]
        public object GetPasswordStrategy(RetrievePasswordModel model)
        {
            PasswordStrategy _strategy;
            MelvoZa.Website.WebsiteUtility.Instance.SystemManagement.GetPasswordStrategy(out _strategy);
            // The length check runs before the complexity check, so a short password reports only
            // the length error. That message is formatted with the required length.
            if (model.password.Length < _strategy.Length)
            {
                return new { result = false, message = string.Format(WebUtilities.CurrentUserSR.GetString("ex_PasswordLengthInvalid"), _strategy.Length) };
            }
            // Complexity is enforced only when the strategy's Complicated flag is set.
            if (_strategy.Complicated && !PasswordComplexValidator.Validate(model.password))
            {
                return new { result = false, message = WebUtilities.CurrentUserSR.GetString("ex_PasswordComplexInvalid") };
            }
            return new { result = true, message = "" };
        }


        /// <summary>
        /// 根据账号获取账号和邮箱
        /// </summary>
        /// <param name="account"></param>
        [HttpPost]
        public Result<string> FindUserByAccountOrEmail(string account)
        {
            // The result starts as Success, and each failed check overwrites Code and returns
            // early. The order is empty account, unknown account, locked, logged off, no email.
            Result<string> data = new Result<string>(((int)ResultCode.Success).ToString());
            try
            {
                if (string.IsNullOrWhiteSpace(account))
                {
                    data.Code = ((int)ResultCode.AccountEmpty).ToString();
                    return data;
                }
                // The account is trimmed before lookup, so " alice " finds "alice".
                var user = OrgServiceFactory.UserService.GetUserByAccount(account.Trim());
                if (user == null)
                {
                    data.Code = ((int)ResultCode.AccountNotExist).ToString();
                    return data;
                }
                if (user.Status == UserStatus.Lock)
                {
                    data.Code = ((int)ResultCode.AccountLocked).ToString();
                    return data;
                }
                if (user.Status == UserStatus.Logoff)
                {
                    data.Code = ((int)ResultCode.AccountInvalid).ToString();
                    return data;
                }
                if (string.IsNullOrWhiteSpace(user.Email))
                {
                    data.Code = ((int)ResultCode.AccountNotEmail).ToString();
                    return data;
                }
                // The new key maps to the user's email for 30 minutes and is the value the client
                // must pass to SendFindPassWordValidateCode.
                string key = Guid.NewGuid().ToString("N");
                retrievePasswordCache.Add(key, user.Email, new ExpirationCacheDependency(DateTime.Now.AddMinutes(30)));

                string strEmail = user.Email;
                string pattern = @"\w{3}(?=@\w+?.\S+)";
                string partnerEmail = strEmail.Substring(0, strEmail.IndexOf("@"));
                if (partnerEmail?.Length < 3)
                {
                    pattern = @"\w{1}(?=@\w+?.\S+)";
                }
                Regex r = new Regex(pattern, RegexOptions.None);
                strEmail = r.Replace(strEmail, "****");
                data.Data = JsonConvert.SerializeObject(new
                {
                    email = strEmail,
                    key = key
                });
            }
            catch (Exception ex)
            {
                // Any exception is logged and swallowed. The data is returned with whatever Code
                // it held at that point.
                LogManager.Error("FindUserByAccountOrEmailError:", string.Format("msg:{0}", ex));
            }
            return data;
        }

        /// <summary>
        /// 找回密码
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        [HttpPost]
        public ActionResult FindPassword(RetrievePasswordModel model)
        {
            ViewBag.LoginLogo = WebUtilities.LoginLogo;
            ViewBag.ProductLogo = WebUtilities.ProductLogo;
            ViewBag.LoginBackground = WebUtilities.LoginBackground;
            ViewBag.ProductName = WebUtilities.ProductName;
            try
            {
                // An empty account just re-renders the form. Other checks, and their error
                // messages, are in FPasswordValidate.
                if (string.IsNullOrEmpty(model.account))
                {
                    return View("FindPassword");
                }
                if (!FPasswordValidate(model))
                {
                    return View("FindPassword", model);
                }
                // The password is upper-cased before it is stored by email. The cached "rp" entry
                // is removed afterwards, so the same code cannot reset the password again.
                WebUtilities.UserService.ChangePasswordByEmail(model.account, model.password.ToUpper());
                OrganizationCacheManager.Remove(string.Format("rp{0}", model.account));
                return View("Success");
            }
            catch (PasswordRepeatException pe)
            {
                // A repeated-password error is formatted with the configured PasswordNumberConfig
                // value after the exception receives the user's string resources.
                var count = MelvoZa.Website.WebsiteUtility.Instance.SystemManagement.GetInstanceCfgValue("PasswordNumberConfig", "");
                pe.StringResouceProvider = WebUtilities.CurrentUserSR;
                ViewBag.ErrorMessage = string.Format(pe.Message, count);
            }
            catch (Exception ex)
            {
                ViewBag.ErrorMessage = ex.Message;
                WebUtilities.Logger.Error(ex);
            }
            // Execution reaches this point only after an exception was caught, and the view then
            // shows the "Abnormality" string.
            ViewBag.ErrorMessage = WebUtilities.CurrentUserSR.GetString("Abnormality");
            return View("FindPassword", model);
        }

        /// <summary>
        /// 找回密码改变密码
        /// </summary>
        /// <returns></returns>
        public Result<int> FindChangePassWord(string key, string password)
        {
            // The key here is the one returned by VerificationValidateCode. A missing key gives
            // KeyError, an empty cached value gives KeyEmpty, and a user that cannot be found
            // gives NoData.
            Result<int> data = new Result<int>(((int)ResultCode.Default).ToString());
            if (retrievePasswordCache.ContainsKey(key))
            {
                // In this flow the cached value is the user ID stored by VerificationValidateCode,
                // which is why it is looked up with GetUserById.
                string email = (string)retrievePasswordCache[key];
                if (!string.IsNullOrWhiteSpace(email))
                {
                    var user = OrgServiceFactory.UserService.GetUserById(email);
                    if (user == null)
                    {
                        data.Code = ((int)ResultCode.NoData).ToString();
                        return data;
                    }
                    try
                    {
                        WebUtilities.UserService.ChangePasswordByEmail(user.Email, password);
                        // The key is removed only after a successful change, so it works once. A
                        // failed change leaves it usable until its 30-minute expiry.
                        retrievePasswordCache.Remove(key);
                        data.Code = ((int)ResultCode.Success).ToString();
                    }
                    catch (PasswordRepeatException pe)
                    {
                        var count = MelvoZa.Website.WebsiteUtility.Instance.SystemManagement.GetInstanceCfgValue("PasswordNumberConfig", "");
                        pe.StringResouceProvider = WebUtilities.CurrentUserSR;
                        // Reuse of a recent password reports Repeat, with the message formatted
                        // with the configured PasswordNumberConfig count.
                        data.Code = ((int)ResultCode.Repeat).ToString();
                        data.Message = string.Format(pe.Message, count);
                    }
                    catch (Exception ex)
                    {
                        LogManager.Error("FindChangePassWordError:", string.Format("msg:{0}", ex));
                        data.Code = ((int)ResultCode.Default).ToString();
                    }
                }
                else
                {
                    data.Code = ((int)ResultCode.KeyEmpty).ToString();
                }
            }
            else
            {
                data.Code = ((int)ResultCode.KeyError).ToString();
            }
            return data;
        }

        public object SendRpValidateCode(RetrievePasswordModel model)
        {
            string validateCode;
            // The user is found by username. The model's account field must hold that user's
            // registered email exactly (case-sensitive) and must pass the email format check
            // before any code is sent.
            UserInfo _userObj = WebUtilities.UserService.GetUserByAccount(model.username);
            if (_userObj == null)
            {
                return new
                {
                    success = false,
                    message = WebUtilities.CurrentUserSR.GetString("nameInformationError"),
                    status = StateCode.Exception
                };
            }

            if (string.IsNullOrEmpty(_userObj.Email))
            {
                return new
                {
                    success = false,
                    message = WebUtilities.CurrentUserSR.GetString("noRegisteredMailbox"),
                    status = StateCode.Exception
                };
            }

            if (string.IsNullOrEmpty(model.account) || _userObj.Email != model.account)
            {
                return new
                {
                    success = false,
                    message = WebUtilities.CurrentUserSR.GetString("inputMailboxIsNotConsistentUserMailbox"),
                    status = StateCode.Exception
                };

            }
            if (!ValidateHelper.IsEmail(model.account))
            {
                return new
                {
                    success = false,
                    message = WebUtilities.CurrentUserSR.GetString("incorrectMailboxFormat"),
                    status = StateCode.Exception
                };
            }
            model.accountType = AccountType.Email;
            // On success the send call returns the generated code through validateCode, and that
            // code is cached for FPasswordValidate to compare.
            ResultMessage result = WebUtilities.SendValidateCode(model.account, ((MelvoZa.Dto.Org.BasicInfo)_userObj).Name, AccountType.Email, out validateCode);
            if (result.Successed)
            {
                // The model is first added under "rp" plus the email with 1800 as the third
                // argument. It is then read back and completed with the user ID, code, creation
                // time and ExpiredSeconds. FPasswordValidate relies on those last two for expiry,
                // and re-adding writes them back under the same key.
                OrganizationCacheManager.Add(string.Format("rp{0}", model.account), model, 1800);
                var cacheKey = string.Format("rp{0}", model.account);

                var cacheModel = OrganizationCacheManager.Get(cacheKey) as RetrievePasswordModel;
                if (cacheModel != null)
                {
                    cacheModel.userId = ((OrgBasicInfo)_userObj).ID;
                    cacheModel.account = model.account;
                    cacheModel.accountType = model.accountType;
                    cacheModel.validateCode = validateCode;
                    cacheModel.createTime = DateTime.Now;
                    cacheModel.expiredSeconds = WebUtilities.ExpiredSeconds;
                    OrganizationCacheManager.Add(cacheKey, cacheModel);
                }
                else
                {
                    cacheModel = new RetrievePasswordModel
                        {
                            userId = ((OrgBasicInfo)_userObj).ID,
                            account = model.account,
                            accountType = model.accountType,
                            validateCode = validateCode,
                            createTime = DateTime.Now,
                            expiredSeconds = WebUtilities.ExpiredSeconds
                        };
                    OrganizationCacheManager.Add(cacheKey, cacheModel);
                }
            }
            else
            {
                result.Message = WebUtilities.CurrentUserSR.GetString("verificationCodeTransmissionError");
            }
            // The status is StateCode.Exception whether the send succeeded or not; callers must
            // read success.
            return new
            {
                success = result.Successed,
                message = result.Successed ? WebUtilities.CurrentUserSR.GetString("verificationCodeTransmissionSuccess") : result.Message,
                status = StateCode.Exception
            };
        }

        [HttpPost]
        public Result<string> SendFindPassWordValidateCode(string key)
        {
            Result<string> data = new Result<string>(((int)ResultCode.Default).ToString());
            // The key is the one from FindUserByAccountOrEmail, and the cached email is used to
            // look up the user who receives the code.
            if (retrievePasswordCache.ContainsKey(key))
            {
                string email = (string)retrievePasswordCache[key];
                if (!string.IsNullOrWhiteSpace(email))
                {
                    string validateCode = "";
                    var user = OrgServiceFactory.UserService.GetUserByEmail(email);
                    if (user == null)
                    {
                        data.Code = ((int)ResultCode.NoData).ToString();
                        return data;
                    }
                    ResultMessage result = WebUtilities.SendValidateCode(user.Email, user.Name, AccountType.Email, out validateCode);
                    if (result.Successed)
                    {
                        // The code key is prefixed "rp" because VerificationValidateCode accepts
                        // only codekeys with that prefix. This keeps a plain email key from being
                        // passed as a code key. The code expires after ExpiredSeconds, and that
                        // value is returned so the client can show a countdown.
                        string key2 = string.Format("rp{0}", Guid.NewGuid().ToString("N"));
                        retrievePasswordCache.Add(key2, validateCode, new ExpirationCacheDependency(DateTime.Now.AddSeconds(WebUtilities.ExpiredSeconds)));
                        data.Code = ((int)ResultCode.Success).ToString();
                        data.Data = JsonConvert.SerializeObject(new
                        {
                            ExpiredSeconds = WebUtilities.ExpiredSeconds,
                            key = key2
                        });
                    }
                    else
                    {
                        data.Code = ((int)ResultCode.SendEmailError).ToString();
                        data.Message = WebUtilities.CurrentUserSR.GetString("verificationCodeTransmissionError");
                    }
                }
                else
                {
                    data.Code = ((int)ResultCode.KeyEmpty).ToString();
                }
            }
            else
            {
                data.Code = ((int)ResultCode.KeyError).ToString();
            }
            return data;
        }

        public Result<string> VerificationValidateCode(string codekey, string code, string key)
        {
            Result<string> data = new Result<string>(((int)ResultCode.Default).ToString());
            try
            {
                // A null codekey, one without the "rp" prefix, or one not in the cache all give
                // KeyEmpty.
                if (codekey != null && codekey.StartsWith("rp", StringComparison.Ordinal) && retrievePasswordCache.ContainsKey(codekey))
                {
                    string validateCode = (string)retrievePasswordCache[codekey];
                    // The code comparison is exact and case-sensitive.
                    if (validateCode.Equals(code))
                    {
                        if (retrievePasswordCache.ContainsKey(key))
                        {
                            string email = (string)retrievePasswordCache[key];
                            var user = OrgServiceFactory.UserService.GetUserByEmail(email);
                            if (user == null)
                            {
                                data.Code = ((int)ResultCode.NoData).ToString();
                                return data;
                            }
                            // On a match, a new key mapping to the user ID is issued for 30
                            // minutes. The email key and the code key are removed, so neither can
                            // be replayed; FindChangePassWord must then be called with this new
                            // key.
                            string key2 = Guid.NewGuid().ToString("N");
                            retrievePasswordCache.Add(key2, user.ID, new ExpirationCacheDependency(DateTime.Now.AddMinutes(30)));

                            retrievePasswordCache.Remove(key);
                            retrievePasswordCache.Remove(codekey);

                            data.Code = ((int)ResultCode.Success).ToString();
                            data.Data = key2;
                        }
                        else
                        {
                            data.Code = ((int)ResultCode.KeyError).ToString();
                        }
                    }
                    else
                    {
                        data.Code = ((int)ResultCode.CodeNoMatch).ToString();
                    }
                }
                else
                {
                    data.Code = ((int)ResultCode.KeyEmpty).ToString();
                }
            }
            catch (Exception ex)
            {
                // Exceptions, including a failed cast of a cached value, are logged and reported
                // as Default.
                LogManager.Error("VerificationValidateCodeError:", string.Format("msg:{0}", ex));
                data.Code = ((int)ResultCode.Default).ToString();
            }
            return data;
        }


        /// <summary>
        /// 找回密码验证
        /// </summary>
        /// <returns></returns>
        private bool FPasswordValidate(RetrievePasswordModel model)
        {
            // The checks run in a fixed order, and the first failure sets ViewBag.ErrorMessage and
            // returns false. They cover the cached entry, the code, password confirmation, expiry
            // or an account mismatch, the user's existence and Normal status, and reuse of the
            // current password.
            RetrievePasswordModel rpModel = OrganizationCacheManager.Get(string.Format("rp{0}", model.account)) as RetrievePasswordModel;
            if (rpModel == null)
            {
                ViewBag.ErrorMessage = WebUtilities.CurrentUserSR.GetString("informationHasExpired");
                return false;
            }
            if (rpModel.validateCode != model.validateCode)
            {
                ViewBag.ErrorMessage = WebUtilities.CurrentUserSR.GetString("correctVerificationCode");
                return false;
            }
            if (model.password != model.checkpassword)
            {
                ViewBag.ErrorMessage = WebUtilities.CurrentUserSR.GetString("passwordMustBeConsistent");
                return false;
            }
            // Expiry is createTime plus expiredSeconds. With createTime 10:00:00 and 300 seconds,
            // a post at 10:05:01 is rejected.
            if (rpModel.createTime.AddSeconds(rpModel.expiredSeconds) < DateTime.Now || rpModel.account != model.account)
            {
                ViewBag.ErrorMessage = WebUtilities.CurrentUserSR.GetString("verificationCodeHasExpired");
                return false;
            }
            UserInfo _newOrgUseObj = WebUtilities.UserService.GetUserByEmail(model.account);
            if (_newOrgUseObj == null)
            {
                ViewBag.ErrorMessage = WebUtilities.CurrentUserSR.GetString("verificationCodeHasExpired");
                return false;
            }
            if (_newOrgUseObj.Status != UserStatus.Normal)
            {
                ViewBag.ErrorMessage = WebUtilities.CurrentUserSR.GetString("userHasBeenLockedOrRevokedToRetrieve");
                return false;
            }
            // Both sides are lower-cased before comparison, so a new password that differs from
            // the stored Password value only in letter case is rejected as the same password.
            if (model.password.ToLower() == _newOrgUseObj.Password.ToLower())
            {
                ViewBag.ErrorMessage = WebUtilities.CurrentUserSR.GetString("ex_sameLastPassword");
                return false;
            }
            return true;
        }
    }
}
