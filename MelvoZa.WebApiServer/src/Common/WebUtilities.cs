/*
 * Static helpers that tie each HTTP request to the organization back end. They pull the token,
 * language, client id, session id and invite code from the query string, form or cookies, often
 * writing a found value back as a cookie, and they resolve the signed-in user and function
 * permissions through services fetched from OrganizationServiceManager.GetInstance() on every
 * read. The chosen language drives string-resource lookup, grid column labels and product branding
 * values read from instance configuration. Other members read configuration and environment
 * settings, hash with MD5, summarize which clients can be downloaded, and vet redirect targets
 * against the request host, the default redirect domain and a login-strategy white list. The
 * cached values (content root path, plugin file list and per-language grid columns) are never
 * refreshed once they are filled.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using MelvoZa.Api.Services;
using MelvoZa.Dto.Org;

using log4net;
using MelvoZa.Api.Configuration;
using LicenseInfo = MelvoZa.Dto.LicenseInfo;
using MelvoZa.Website;
using System.Security.Cryptography;
using MelvoZa.WebApiServer.Models;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Http.Features;
using MelvoZa.Api.Services.Organization;
using MelvoZa.Core.Services.Organization;
using Microsoft.AspNetCore.Mvc;
using System.Text.RegularExpressions;

namespace MelvoZa.WebApiServer.Common
{
    public class WebUtilities
    {
        /// <summary>
        /// ORGANIZATION_FUNCTION_CODE is the parent code that GetCurrentUserPages passes to
        /// FunctionService.GetUserFunctions. The numeric codes below it are strings of the form
        /// that ValidateFunctionPermission and HasApiPermission accept.
        /// </summary>
        public static string ORGANIZATION_FUNCTION_CODE = "func_code_organization";
        public static string ORGANIZATION_MANAGE_FUNCTION_CODE = "3001";
        public static string ORGANIZATION_MANAGE_GROUP_CODE = "3013";
        public static string PASSWORD_STRATEGY_FUNCTION_CODE = "3003";
        public static string LOGIN_STRATEGY_FUNCTION_CODE = "3004";
        public static string USER_IMPORT_FUNCTION_CODE = "3002";
        public static string LOGOFFED_USER_FUNCTION_CODE = "3009";
        public static string ONLINE_USER_FUNCTION_CODE = "3010";
        public static string OPERATION_LOG_FUNCTION_CODE = "3006";
        public static string SIGNIN_LOG_FUNCTION_CODE = "3007";
        public static string FUNCTION_SETUP_FUNCTION_CODE = "3008";
        public static string LOG_DELETE_FUNCTION_CODE = "3012";
        public static string TEAM_FUNCTION_CODE = "3015";

        /// <summary>
        /// Backing field for ContentRootPath. It stays null until a request can resolve
        /// IHostingEnvironment, and after that the one value is shared by every caller in the
        /// process.
        /// </summary>
        static string contentRootPath;

        /// <summary>
        /// Runs once, before any static member is first used. It creates the logger in the
        /// "log4net.org" repository and the resource manager that CurrentUserSR draws its language
        /// providers from.
        /// </summary>
        static WebUtilities()
        {
            Logger = log4net.LogManager.GetLogger("log4net.org", typeof(WebUtilities));
            Logger.Error("WebUtilities.Logger");
            XmlStringResouceManager = new XmlStringResouceManagement();
        }

        public static ILog Logger
        {
            get;
            private set;
        }

        /// <summary>
        /// Like every service property below, this asks OrganizationServiceManager.GetInstance()
        /// again on each read and keeps no reference. Callers therefore get whatever the manager
        /// holds at the moment of the call.
        /// </summary>
        public static IUserService UserService
        {
            get
            {
                return OrganizationServiceManager.GetInstance().UserService;
            }
        }

        public static MelvoZa.Services.IDepartmentService DepartmentService
        {
            get
            {
                return OrganizationServiceManager.GetInstance().DepartmentService;
            }
        }

        public static MelvoZa.Services.IPositionService PositionService
        {
            get
            {
                return OrganizationServiceManager.GetInstance().PositionService;
            }
        }

        public static IGroupService GroupService
        {
            get
            {
                return OrganizationServiceManager.GetInstance().GroupService;
            }
        }
        public static IAuthenticationService AuthenticationService
        {
            get
            {
                return OrganizationServiceManager.GetInstance().AuthenticationService;
            }
        }

        public static IOrganizationService OrganizationService
        {
            get
            {
                return OrganizationServiceManager.GetInstance().OrganizationService;
            }
        }

        public static IPermissionService PermissionService
        {
            get
            {
                return OrganizationServiceManager.GetInstance().PermissionService;
            }
        }
        public static IMetadataService MetadataService
        {
            get
            {
                return OrganizationServiceManager.GetInstance().MetadataService;
            }
        }

        public static ISignInLogService SignInLogService
        {
            get
            {
                return OrganizationServiceManager.GetInstance().SignInLogService;
            }
        }
        public static IGridViewService GridViewService
        {
            get
            {
                return OrganizationServiceManager.GetInstance().GridViewService;
            }
        }

        public static IFunctionService FunctionService
        {
            get
            {
                return OrganizationServiceManager.GetInstance().FunctionService;
            }
        }

        public static IAutomaticStatisticsLoginService AutomaticStatisticsLoginService
        {
            get
            {
                return OrganizationServiceManager.GetInstance().AutomaticStatisticsLoginService;
            }
        }

        public static bool EnabledDepartmentFilter
        {
            get
            {
                return OrganizationServiceManager.GetInstance().EnabledDepartmentFilter;
            }
        }

        /// <summary>
        /// Checks the request's token and, if it fails, writes a redirect script into the response
        /// body. It neither throws nor returns a flag, so the controller action goes on running
        /// after the script has been written.
        /// </summary>
        public static void ValidateSigned(Microsoft.AspNetCore.Mvc.Controller controller)
        {
            // A lang query value is copied into a "lang" cookie. The cookie is appended without
            // options, so it has no expiry and lasts only for the browser session.
            if (!string.IsNullOrEmpty(Code_Expand.HttpContext.Current.Request.Query["lang"]))
            {
                Code_Expand.HttpContext.Current.Response.Cookies.Append("lang", Code_Expand.HttpContext.Current.Request.Query["lang"]);
            }

            // CurrentToken has already chosen a token from the query, form or cookie. Here that
            // token is checked again with the authentication service.
            if (!AuthenticationService.TryAuthenticateToken(CurrentToken))
            {
                var loginUrl = "/api/auth/login";
                // The script sends the top window to /api/auth/login. returnUrl is the encoded
                // top-level URL when that URL contains "org" after its first character; otherwise
                // it is LoginRedirectDefaultPageUrl (for example "/index.html" when nothing else
                // is configured).
                string js = "(function(){var returnUrl=window.top.location.href.indexOf('org')>0?window.encodeURIComponent(window.top.location.href):'" + LoginRedirectDefaultPageUrl + "';window.top.location.href='" + loginUrl + "?returnUrl='+returnUrl})()";

                // The script is UTF-8 encoded and written straight to the body stream. No status
                // code or content type is set here.
                byte[] byteArray = Encoding.UTF8.GetBytes("<script>" + js + "</script>");
                controller.Response.Body.Write(byteArray, 0, byteArray.Length);
            }
        }

        /// <summary>
        /// Read from ConfigManager on every access. LicenseActivatePageUrl and AboutPageUrl are
        /// built by appending to this value.
        /// </summary>
        public static string EDoc2BaseUrl
        {
            get
            {

                return ConfigManager.Get("EDoc2BaseUrl");
            }
        }

        public static string EDoc2V5BaseUrl
        {
            get
            {
                return ConfigManager.Get("EDoc2V5BaseUrl");
            }
        }

        /// <summary>
        /// Throws InvalidTokenException when no user can be resolved from the current token. System
        /// administrators pass without any lookup, and every other user must hold functionCode
        /// according to FunctionService.HasPermission.
        /// </summary>
        public static void ValidateFunctionPermission(string functionCode)
        {
            UserInfo userInfo = CurrentUserInfo;

            if (userInfo == null)
            {
                throw new Dto.Org.Exceptions.InvalidTokenException();
            }
            else
            {
                // The role check comes first, so HasPermission is never called for a system
                // administrator.
                if (userInfo.Role != UserRole.SystemAdministrator && !FunctionService.HasPermission(userInfo.ID, functionCode))
                {
                    Code_Expand.HttpContext.Current.Response.Redirect("/Admin/Error?error=1");
                    throw new UnauthorizedAccessException(functionCode); // ends the action; AuthActionFilter keeps the redirect
                }
            }
        }

        /// <summary>
        /// Same rules as ValidateFunctionPermission, but the outcome is returned as a bool instead
        /// of a redirect. Every reference to CurrentUserInfo re-resolves the token and calls the
        /// authentication service again, so this can run up to three lookups per call.
        /// </summary>
        public static bool HasApiPermission(string code)
        {
            if (CurrentUserInfo == null)
            {
                throw new Dto.Org.Exceptions.InvalidTokenException();
            }
            else
            {
                if (CurrentUserInfo.Role == UserRole.SystemAdministrator)
                    return true;
                return FunctionService.HasPermission(CurrentUserInfo.ID, code);
            }
        }

        /// <summary>
        /// Throws InvalidTokenException instead of returning null. Callers can read an ID here
        /// without checking for a signed-in user first.
        /// </summary>
        public static string CurrentUserId
        {
            get
            {
                if (CurrentUserInfo == null)
                {
                    throw new Dto.Org.Exceptions.InvalidTokenException();
                }
                else
                {
                    return CurrentUserInfo.ID;
                }
            }
        }


        /// <summary>
        /// No caching: every read runs the whole CurrentToken search and then GetAuthenticatedUser.
        /// Callers treat a null result as "not signed in", so copy it into a local variable when it
        /// is used more than once.
        /// </summary>
        public static UserInfo CurrentUserInfo
        {
            get
            {
                UserInfo result = AuthenticationService.GetAuthenticatedUser(CurrentToken);

                return result;
            }
        }
 
        /// <summary>
        /// Resolution order is the LoginRedirectDefaultPageUrl environment variable, then the
        /// instance configuration's DefaultRedirectUrl, then "/index.html". An empty string at any
        /// step counts as unset.
        /// </summary>
        public static string LoginRedirectDefaultPageUrl
        {
            get
            {
                string ret = Environment.GetEnvironmentVariable("LoginRedirectDefaultPageUrl");
                if (string.IsNullOrEmpty(ret))
                {
                    ret = WebsiteUtility.Instance.InstanceConfiguration.DefaultRedirectUrl;
                }
                if (string.IsNullOrEmpty(ret))
                {
                    ret = "/index.html";
                }
                return ret;
            }

        }
        /// <summary>
        /// Looks for the token in the query "token", then the form "token", then the "token"
        /// cookie, and the first non-empty value wins. A token found in the query or form is
        /// returned as is. A cookie token is passed through TryAuthenticateToken and becomes an
        /// empty string if that check fails.
        /// </summary>
        public static string CurrentToken
        {
            get
            {
                string result = string.Empty;
                string cookieValue = string.Empty;
                var queryToken = Code_Expand.HttpContext.Current.Request.Query["token"];
                if (!string.IsNullOrEmpty(queryToken))
                {
                    result = queryToken;
                    return result;
                }
                // Request.Form throws on requests without a form content type, so the form is read
                // only when HasFormContentType is true.
                if (string.IsNullOrEmpty(queryToken) && Code_Expand.HttpContext.Current.Request.HasFormContentType)
                {
                    queryToken = Code_Expand.HttpContext.Current.Request.Form["token"];
                }
                if (!string.IsNullOrEmpty(queryToken))
                {
                    return queryToken; 
                }
                // Reached only when neither the query nor the form gave a token. result is still
                // empty here.
                if (Code_Expand.HttpContext.Current.Request.Cookies["token"] != null)
                {
                    cookieValue = Code_Expand.HttpContext.Current.Request.Cookies["token"];
                    if (!string.IsNullOrEmpty(cookieValue))
                    {
                        result = cookieValue;
                    }
                }
                if (!string.IsNullOrEmpty(result))
                {
                    //security check
                    if (AuthenticationService.TryAuthenticateToken(result) == false)
                    {
                        result = string.Empty;
                    }
                }   
                
                return result;
            }
            // A null value is ignored. Any other value, including an empty string, is appended as
            // a session cookie with no expiry.
            set
            {
                if (value != null)
                {
                    Code_Expand.HttpContext.Current.Response.Cookies.Append("token", value);
                }
            }
        }
        public static string GetCurrentToken(HttpContext context)
        {
            return string.Empty;
        }
        /// <summary>
        /// Returns the "checkToken" cookie, or "" when it is absent. A value that is found is
        /// appended to the response again, so each read re-sends the cookie.
        /// </summary>
        public static string CheckToken
        {
            get
            {
                string result = Code_Expand.HttpContext.Current.Request.Cookies["checkToken"];
                if (result != null)
                {
                    CheckToken = result;
                    return result;
                }
                return "";
            }
            set
            {
                // The setter does nothing when there is no current context or response, so it can
                // be called outside a request without effect.
                if (Code_Expand.HttpContext.Current != null && Code_Expand.HttpContext.Current.Response != null)
                {
                    Code_Expand.HttpContext.Current.Response.Cookies.Append("checkToken", value);
                }
            }

        }
        /// <summary>
        /// The language comes from the query "lang" (lower-cased), then the "lang" cookie (returned
        /// exactly as stored), then GetUserOrSystemLang. Only the last path stores its result in a
        /// one-day "lang" cookie, so later requests take the cookie path.
        /// </summary>
        public static string CurrentUserLang
        {
            get
            {
                string result = Code_Expand.HttpContext.Current.Request.Query["lang"];
                if (!string.IsNullOrEmpty(result))
                {
                    return result.ToLower();
                }
                else
                {
                    // The cookie value is not lower-cased. A cookie of "ZH-CN" therefore misses
                    // the lower-case cases in CurrentUserDojoLang, CurrentUserLangName and
                    // CurrentUserLangClass.
                    if (Code_Expand.HttpContext.Current.Request.Cookies["lang"] != null)
                        return Code_Expand.HttpContext.Current.Request.Cookies["lang"];
                }
                if (string.IsNullOrEmpty(result))
                {
                    // This fallback can call the authentication service twice: once to validate
                    // the cookie token and once in GetAuthenticatedUser.
                    result = GetUserOrSystemLang();
                }
                CurrentUserLang = result;
                return result;
            }
            set
            {
                if (Code_Expand.HttpContext.Current.Response != null)
                {
                    CookieOptions option = new CookieOptions();
                    option.Expires = DateTime.Now.AddDays(1);
                    Code_Expand.HttpContext.Current.Response.Cookies.Append("lang", value, option);
                }
            }
        }



        /// <summary>
        /// Returns the signed-in user's Lang when the token resolves to a user with a non-empty
        /// Lang. Otherwise it uses the system "language" config value, and "zh-cn" when neither is
        /// set.
        /// </summary>
        public static string GetUserOrSystemLang()
        {
            string result = string.Empty;
            string token = CurrentToken;
            if (!string.IsNullOrEmpty(token))
            {
                var userInfo = AuthenticationService.GetAuthenticatedUser(token);
                if (userInfo != null)
                {
                    result = userInfo.Lang;
                }

                if (!string.IsNullOrEmpty(result)) return result;
            }
            // The config lookup still runs when the token is empty, and the empty token is passed
            // through as is.
            WebsiteUtility.Instance.SystemManagement.GetConfigValue(token, "language", out result);

            if (!string.IsNullOrEmpty(result)) return result;

            return "zh-cn";
        }

        public static string CacheCryKey()
        {
            return "CACHE_CRYPT_KEY_PLACEHOLDER";
        }

        /// <summary>
        /// Matching ignores case but only two values change: "EN-US" becomes "en" and "ja-JP"
        /// becomes "jp". Anything else, such as "zh-CN", is returned with its original casing, and
        /// null or empty input is returned unchanged.
        /// </summary>
        public static string WrapUserLang(string lang)
        {
            if (!string.IsNullOrEmpty(lang))
            {
                switch (lang.ToLower())
                {
                    case "en-us":
                        {
                            lang = "en";
                            break;
                        }
                    case "ja-jp":
                        {
                            lang = "jp";
                            break;
                        }
                }

            }
            return lang;


        }


        /// <summary>
        /// Maps the current language to the form expected by the script library's locale setting.
        /// For example "zh-cn" and "zh-tw" both give "zh", "en" gives "en-us", and unmatched values
        /// such as "fr" pass through. CurrentUserLang is read up to twice, and each read may re-run
        /// the cookie or user lookup.
        /// </summary>
        public static string CurrentUserDojoLang
        {
            get
            {
                switch (CurrentUserLang)
                {
                    case "zh-cn":
                        return "zh";
                    case "en":
                        return "en-us";
                    case "zh-tw":
                        return "zh";
                    case "ja":
                        return "ja";
                    default:
                        return CurrentUserLang;
                }
            }
        }

        /// <summary>
        /// Display name of the current language. Any value without an exact lower-case match,
        /// including null, falls back to the Simplified Chinese name.
        /// </summary>
        public static string CurrentUserLangName
        {
            get
            {
                switch (CurrentUserLang)
                {
                    case "en":
                        return "English";
                    case "ja":
                        return "日本語";
                    case "zh-cn":
                        return "简体中文";
                    case "zh-tw":
                        return "繁體中文";
                    default:
                        return "简体中文";
                }
            }
        }

        /// <summary>
        /// CSS class name for the current language, with the same exact-match rules as
        /// CurrentUserLangName and "lngZhCn" as the fallback.
        /// </summary>
        public static string CurrentUserLangClass
        {
            get
            {
                switch (CurrentUserLang)
                {
                    case "en":
                        return "lngEnUs";
                    case "ja":
                        return "lngJaJp";
                    case "zh-cn":
                        return "lngZhCn";
                    case "zh-tw":
                        return "lngZhTw";
                    default:
                        return "lngZhCn";
                }
            }
        }

        /// <summary>
        /// Set once by the static constructor and never replaced.
        /// </summary>
        private static XmlStringResouceManagement XmlStringResouceManager
        {
            get;
            set;
        }

        /// <summary>
        /// Version of the assembly that defines IUserService, not of this web assembly, formatted
        /// as four dot-separated numbers.
        /// </summary>
        public static string VersionNumber
        {
            get
            {
                return System.Reflection.Assembly.GetAssembly(typeof(IUserService)).GetName().Version.ToString();
            }
        }
 

        /// <summary>
        /// Picks the string-resource provider from the query "lang", then the "lang" cookie, then
        /// "zh-cn". Unlike CurrentUserLang it does not lower-case the value, does not consult the
        /// user's or the system's language, and writes no cookie.
        /// </summary>
        public static IStringResouceProvider CurrentUserSR
        {
            get
            {
                string lang = Code_Expand.HttpContext.Current.Request.Query["lang"];
                // A query such as "?lang=" yields an empty string, which is not null. It still
                // takes this branch and asks for a provider named "".
                if (lang != null)
                {

                    return XmlStringResouceManager.GetProvider(lang);

                }
                else
                {
                    if (Code_Expand.HttpContext.Current.Request.Cookies["lang"] != null)
                    {
                        lang = Code_Expand.HttpContext.Current.Request.Cookies["lang"];
                        return XmlStringResouceManager.GetProvider(lang);
                    }
                }
                return XmlStringResouceManager.GetProvider("zh-cn");
            }
        }


        /// <summary>
        /// Looks the name up in the current language's resources and strips every CRLF pair before
        /// trimming. A multi-line XML value therefore comes out as one line, while null or empty
        /// results are returned untouched.
        /// </summary>
        public static string GetClientResource(string name)
        {

            string message = CurrentUserSR.GetString(name);

            if (!string.IsNullOrEmpty(message))
            {
                message = message.Replace("\r\n", "").Trim();
            }
            return message;
        }

        /// <summary>
        /// Decodes base64 into bytes and turns them into text with the given encoding. Invalid
        /// base64 makes Convert.FromBase64String throw before the try block is reached; only a
        /// failure inside encode.GetString makes the method return the original input.
        /// </summary>
        public static string DecodeBase64(Encoding encode, string result)
        {
            string decode = "";
            byte[] bytes = Convert.FromBase64String(result);
            try
            {
                decode = encode.GetString(bytes);
            }
            catch
            {
                decode = result;
            }
            return decode;
        }

        /// <summary>
        /// Grid column definitions cached per language key. Entries are never removed, so changes
        /// to UserModel attributes or to UserGrid.json appear only after a restart.
        /// </summary>
        static Dictionary<string, List<GridViewFieldCreateModel>> _userViewModels = new Dictionary<string, List<GridViewFieldCreateModel>>();
        public static List<GridViewFieldCreateModel> UserViewModels
        {
            get
            {
                // The whole build runs under this lock, so two requests for a missing language
                // cannot both fill the same list.
                lock (_userViewModels)
                {
                    // CurrentUserLang is re-evaluated for every lookup in this block. The cookie
                    // or user-language path can run several times per call.
                    if (!_userViewModels.ContainsKey(CurrentUserLang))
                    {
                        _userViewModels[CurrentUserLang] = new List<GridViewFieldCreateModel>();
                        var properties = typeof(UserModel).GetProperties();

                        foreach (var item in properties)
                        {
                            // Only properties that carry GridFieldViewAttribute become columns,
                            // and only the first such attribute is used. Columns follow the order
                            // that reflection returns the properties in.
                            var customAttrs = item.GetCustomAttributes(typeof(GridFieldViewAttribute), false);
                            if (customAttrs != null && customAttrs.Length > 0)
                            {
                                var attr = (GridFieldViewAttribute)customAttrs[0];
                                var dataViewModel = new GridViewFieldCreateModel();
                                // The attribute's Lable is treated as a resource key and resolved
                                // in the current language.
                                dataViewModel.name = CurrentUserSR.GetString(attr.Lable);
                                dataViewModel.field = item.Name;
                                dataViewModel.required = attr.Required;
                                dataViewModel.width = attr.Width;
                                _userViewModels[CurrentUserLang].Add(dataViewModel);
                            }
                        }
                        // Columns from the optional Extensions/UserGrid.json under the content
                        // root are appended after the attribute-based columns. Each name in that
                        // file is also a resource key.
                        var path = Path.Combine(ContentRootPath, "Extensions/UserGrid.json");
                        if (System.IO.File.Exists(path))
                        {
                            string userViewModelTemplateJson = System.IO.File.ReadAllText(path);
                            if (!string.IsNullOrEmpty(userViewModelTemplateJson))
                            {
                                var listJson = Newtonsoft.Json.JsonConvert.DeserializeObject<List<GridViewFieldCreateModel>>(userViewModelTemplateJson);
                                listJson.ForEach(x=> { 
                                x.name = CurrentUserSR.GetString(x.name);
                                });
                                _userViewModels[CurrentUserLang].AddRange(listJson);
                            }
                        }
                    }
                    // The cached list itself is returned. Anything a caller adds or removes
                    // changes the columns for every later request in that language.
                    return _userViewModels[CurrentUserLang];
                }
            }
        }

        /// <summary>
        /// Throws InvalidTokenException when nobody is signed in. Otherwise it lists the user's
        /// functions under ORGANIZATION_FUNCTION_CODE that have a URL and turns each into a page
        /// entry with a localized name.
        /// </summary>
        public static List<PageModel> GetCurrentUserPages(IUrlHelper urlHelper)
        {
            if (CurrentUserInfo == null)
            {
                throw new Dto.Org.Exceptions.InvalidTokenException();
            }

            List<FunctionInfo> functions = FunctionService.GetUserFunctions(CurrentUserId, WebUtilities.ORGANIZATION_FUNCTION_CODE);
            List<PageModel> pages = new List<PageModel>();
            functions.Where(x => x.Url != null).ToList().ForEach(x =>
            {
                if (x.Url != null)
                {
                    // urlHelper.Content expands an application-relative "~/" path against the app
                    // base. IconClass and ID are copied unchanged.
                    pages.Add(new PageModel()
                    {
                        name = WebUtilities.CurrentUserSR.GetString(x.Name),
                        url = urlHelper.Content(x.Url),
                        iconClass = x.IconClass,
                        id = x.ID
                    });
                }
            });
            return pages;
        }


        public static string LicenseActivatePageUrl
        {
            get
            {
                return EDoc2BaseUrl + "/activate.html";
            }
        }

        /// <summary>
        /// 获取域名
        /// </summary>
        public static string EDoc2DomainName
        {
            get
            {
                return ConfigManager.Get("EDoc2DomainName");
            }
        }

        /// <summary>
        /// Combines the base URL, the current language and a timestamp built from the server's
        /// local time into the About page address.
        /// </summary>
        public static string AboutPageUrl
        {
            get
            {
                return string.Format("{0}/About.aspx?lang={1}&r={2}", EDoc2BaseUrl, CurrentUserLang, DateTime.Now.ToString("yyyyMMddHHssmm"));
            }
        }

        /// <summary>
        /// Lazily filled list of plugin script file names. It is built once on first read and never
        /// rescanned.
        /// </summary>
        static List<string> _plugins = null;
        public static List<string> Plugins
        {
            get
            {
                if (_plugins == null)
                {
                    _plugins = new List<string>();
                    string pluginsPath = Path.Combine(ContentRootPath, "wwwroot/js/plugins");
                    // Only *.js files directly inside wwwroot/js/plugins are listed.
                    // Directory.GetFiles throws if that folder does not exist, and _plugins then
                    // stays as an empty list.
                    var files = System.IO.Directory.GetFiles(pluginsPath, "*.js", System.IO.SearchOption.TopDirectoryOnly);

                    if (files != null && files.Length > 0)
                    {
                        // Only the file names are stored, without directory paths, for example
                        // "chart.js".
                        _plugins.AddRange(files.Select(x => { return System.IO.Path.GetFileName(x); }));
                    }
                }


                return _plugins;
            }
        }

        /// <summary>
        /// The client id comes from the query "clientId", then the "clientId" cookie, then the form
        /// field of a POST with form content. A non-empty result is rewritten as a cookie that
        /// expires in ten years, which refreshes its lifetime on each read.
        /// </summary>
        public static string RequestClientId
        {
            get
            {
                var clientId = Code_Expand.HttpContext.Current.Request.Query["clientId"];
                if (string.IsNullOrEmpty(clientId))
                {
                    clientId = Code_Expand.HttpContext.Current.Request.Cookies["clientId"];
                }
                // The POST and form-content checks keep Request.Form from being read on requests
                // that have no form body.
                if (string.IsNullOrEmpty(clientId) && Code_Expand.HttpContext.Current.Request.Method.ToLower() == "post" && Code_Expand.HttpContext.Current.Request.HasFormContentType)
                {
                    clientId = Code_Expand.HttpContext.Current.Request.Form["clientid"];
                }
                if (!string.IsNullOrEmpty(clientId))
                {
                    RequestClientId = clientId;
                }
                return clientId;
            }
            set
            {
                CookieOptions option = new CookieOptions();
                option.Expires = DateTime.Now.AddYears(10);
                Code_Expand.HttpContext.Current.Response.Cookies.Append("clientId", value, option);
            }



        }

        public static string UserHostAddress
        {
            get
            {
                return WebsiteUtility.UserHostAddress;
            }
        }

        /// <summary>
        /// 根据服务器端设置的语言文件控制返回前台的语言名称
        /// </summary>
        public static string CurrentUserEasyUILang
        {
            // The language is lower-cased before matching, so both "EN" and "en_us" give "en".
            // Values with no match are returned in their original casing from a second read of
            // CurrentUserLang.
            get
            {
                switch (CurrentUserLang.ToLower())
                {
                    case "zh-cn":
                        return "zh-cn";
                    case "en_us":
                    case "en":
                        return "en";
                    case "zh-tw":
                        return "zh-tw";
                    case "ja":
                        return "ja";
                    default:
                        return CurrentUserLang;
                }
            }
        }

        /// <summary>
        /// 获取webapi的绝对路径
        /// </summary>
        public static string WebApiPath
        {
            get
            {
                return ConfigManager.Get("ElsaTecPath");
            }
        }

        /// <summary>
        /// 文档管理地址
        /// </summary>
        public static string OrgWebSiteUrl
        {
            get
            {
                return ConfigManager.Get("OrgWebSiteUrl");
            }
        }

        /// <summary>
        /// Returns CurrentUserLang unchanged, with the same fallback and cookie side effects.
        /// </summary>
        public static string GetApiLang
        {
            get
            {
                string lang = CurrentUserLang;
                return lang;
            }
        }

        public static string GetDeptManagerPosName
        {
            get
            {
                return ConfigManager.Get("DeptManagerPosName");//部门管理员职位名称;
            }
        }

        /// <summary>
        /// 获取EdUpload.exe和EdDownload.exe的Session
        /// </summary>
        public static string SessionId
        {
            // Looks for the session id in the query "sessionId", then the "SessionId" field of a
            // form POST, then the "sessionId" cookie. Whatever results, even an empty string, is
            // written back to the "sessionId" cookie with a 30-hour expiry.
            get
            {
                string result = string.Empty;

                if (!string.IsNullOrEmpty(Code_Expand.HttpContext.Current.Request.Query["sessionId"]))
                {
                    result = Code_Expand.HttpContext.Current.Request.Query["sessionId"].ToString();
                }
                if (string.IsNullOrEmpty(result) && Code_Expand.HttpContext.Current.Request.Method.ToLower() == "post"
                    && Code_Expand.HttpContext.Current.Request.HasFormContentType
                    && !string.IsNullOrEmpty(Code_Expand.HttpContext.Current.Request.Form["SessionId"]))
                {
                    result = Code_Expand.HttpContext.Current.Request.Form["SessionId"].ToString();
                }
                if (string.IsNullOrEmpty(result) && Code_Expand.HttpContext.Current.Request.Cookies["sessionId"] != null)
                {
                    result = Code_Expand.HttpContext.Current.Request.Cookies["sessionId"];
                }
                SessionId = result;

                return result;
            }
            set
            {
                Code_Expand.HttpContext.Current.Response.Cookies.Append("sessionId", value, new Microsoft.AspNetCore.Http.CookieOptions() { Expires = DateTime.Now.AddHours(30) });
            }

        }


        /// <summary>
        /// 发送验证码
        /// </summary>
        /// <param name="account"></param>
        /// <returns></returns>
        public static ResultMessage SendValidateCode(string account,string username, AccountType accountType, out string vCode)
        {
            ResultMessage result = new ResultMessage();
            // The upper bound of RandomNumberGenerator.GetInt32 is exclusive, so codes run from
            // 100000 to 999998 and always have six digits.
            vCode = RandomNumberGenerator.GetInt32(100000, 999999).ToString();

            if (accountType == AccountType.Email)
            {
                string errMsg;
                // The email carries a fixed subject. A failure message from TeamManagement is
                // copied into result.Message.
                if (WebsiteUtility.Instance.TeamManagement.SendValidateCode(account, username, "找回密码", vCode, out errMsg))
                {
                    result.Successed = true;
                }
                else
                {
                    result.Successed = false;
                    result.Message = errMsg;
                }
            }
            else
            {
                return null;
            }
            return result;
        }

        /// <summary>
        /// 发送验证码
        /// </summary>
        /// <param name="phone"></param>
        /// <param name="vCode"></param>
        /// <returns></returns>
        public static ResultMessage SendValidateCode(string phone, string vCode)
        {
            // The caller supplies the code, and the result comes straight from
            // TeamManagement.SendSms.
            return WebsiteUtility.Instance.TeamManagement.SendSms(phone, vCode);
        }

        /// <summary>
        /// Parses the "ExpiredSeconds" config value, using 300 when the value is missing or not an
        /// integer. For example "abc" gives 300 and "600" gives 600; a parsed negative value is
        /// returned as is.
        /// </summary>
        public static int ExpiredSeconds
        {
            get
            {
                int result = 0;
                if (!int.TryParse(ConfigManager.Get("ExpiredSeconds"), out result))
                {
                    result = 300;
                }
                return result;
            }
        }

        /// <summary>
        /// A query "invitecode" is lower-cased, a cookie value is returned as stored, and the
        /// result is an empty string when neither exists. The getter never writes the cookie; the
        /// setter stores it for one hour.
        /// </summary>
        public static string CurrentInvitecode
        {
            get
            {
                string result = Code_Expand.HttpContext.Current.Request.Query["invitecode"];
                if (!string.IsNullOrEmpty(result))
                {
                    return result.ToLower();
                }
                else
                {
                    if (Code_Expand.HttpContext.Current.Request.Cookies["invitecode"] != null)
                        return Code_Expand.HttpContext.Current.Request.Cookies["invitecode"];
                }
                return string.Empty;
            }
            set
            {
                CookieOptions option = new CookieOptions();
                option.Expires = DateTime.Now.AddHours(1);
                Code_Expand.HttpContext.Current.Response.Cookies.Append("invitecode", value, option);
            }
        }

        /// <summary>
        /// Signs in with only the account name set, plus the caller's IP and the Web client type,
        /// and returns what AuthenticationService.SignIn returns. An empty or null account gives an
        /// empty string without calling the service.
        /// </summary>
        public static string ImpersonateByLoginName(string account)
        {
            if (string.IsNullOrEmpty(account)) return string.Empty;
            AuthenticationInfo authenticationInfo = new AuthenticationInfo();
            authenticationInfo.Account = account;

            AuthenticationClientInfo clientInfo = new AuthenticationClientInfo();
            clientInfo.IP = UserHostAddress;
            clientInfo.ClientType = AuthenticationClientType.Web;

            return AuthenticationService.SignIn(authenticationInfo, clientInfo);
        }

        /// <summary>
        /// When the PRODUCTION environment variable equals "indrive" in any casing, the "Indrive"
        /// variant of the image key is used. ProductLogo and LoginBackground switch their keys the
        /// same way.
        /// </summary>
        public static string LoginLogo
        {
            get
            {
                string production = Environment.GetEnvironmentVariable("PRODUCTION");
                if (!string.IsNullOrEmpty(production) && production.ToLower() == "indrive")
                {
                    return WebsiteUtility.Instance.SystemManagement.GetInstanceCfgImage("loginLogoIndrive_");
                }
                return WebsiteUtility.Instance.SystemManagement.GetInstanceCfgImage("loginLogo_");
            }
        }

        /// <summary>
        /// An empty current language falls back to "zh-cn" before the instance config key is built.
        /// A missing key yields the empty default.
        /// </summary>
        public static string ProductShortName
        {
            get
            {
                string lang = CurrentUserLang;
                if (string.IsNullOrEmpty(lang))
                {
                    lang = "zh-cn";
                }
                return WebsiteUtility.Instance.SystemManagement.GetInstanceCfgValue("productName_" + lang, "");//简称
            }

        }

        /// <summary>
        /// Same language fallback as ProductShortName, but it reads the "productShortName_" key.
        /// </summary>
        public static string Abbreviation
        {
            get
            {
                string lang = CurrentUserLang;
                if (string.IsNullOrEmpty(lang))
                {
                    lang = "zh-cn";
                }
                return WebsiteUtility.Instance.SystemManagement.GetInstanceCfgValue("productShortName_" + lang, "");//简称
            }

        }

        public static string ProductLogo
        {
            get
            {
                string production = Environment.GetEnvironmentVariable("PRODUCTION");
                if (!string.IsNullOrEmpty(production) && production.ToLower() == "indrive")
                {
                    return WebsiteUtility.Instance.SystemManagement.GetInstanceCfgImage("productLogoIndrive_");
                }
                return WebsiteUtility.Instance.SystemManagement.GetInstanceCfgImage("productLogo_");
            }

        }
        public static string LoginBackground
        {
            get
            {
                string production = Environment.GetEnvironmentVariable("PRODUCTION");
                if (!string.IsNullOrEmpty(production) && production.ToLower() == "indrive")
                {
                    return WebsiteUtility.Instance.SystemManagement.GetInstanceCfgImage("LoginBackgroundIndrive_");
                }
                return WebsiteUtility.Instance.SystemManagement.GetInstanceCfgImage("LoginBackground_");
            }

        }

        public static string CompanyWebsite
        {
            get
            {
                string value = WebsiteUtility.Instance.SystemManagement.GetInstanceCfgValue("CompanyWebsite", "");
                if (!string.IsNullOrEmpty(value))
                {
                    if (!value.ToLower().Contains("http") && !value.ToLower().Contains("https"))
                    {
                        value = "http://" + value;
                    }
                }
                return value;
            }

        }

        /// <summary>
        /// 32 lower-case hex characters, the standard GUID string with its four dashes removed.
        /// </summary>
        public static string GetNewGuid()
        {
            return Guid.NewGuid().ToString().Replace("-", "");
        }

        /// <summary>
        /// Reads "productName_" plus the current language, falling back to "zh-cn" when the
        /// language is empty.
        /// </summary>
        public static string ProductName
        {
            get
            {
                string lang = CurrentUserLang;
                if (string.IsNullOrEmpty(lang))
                {
                    lang = "zh-cn";
                }
                return WebsiteUtility.Instance.SystemManagement.GetInstanceCfgValue("productName_" + lang, "");
            }
        }


        /// <summary>
        /// 获取系统运行的License信息
        /// </summary>
        public static LicenseInfo LicenseInfo
        {
            get
            {
                return MelvoZa.Website.WebControls.SystemManager.LicenseInfo;
            }
        }


        /// <summary>
        /// Resolved from the request's service provider on first use and cached in contentRootPath.
        /// While no IHostingEnvironment can be found, the cache stays null, the next call tries
        /// again and callers such as Plugins receive null.
        /// </summary>
        public static string ContentRootPath
        {
            get
            {
                if (string.IsNullOrEmpty(contentRootPath))
                {
                    var host = Code_Expand.HttpContext.Current.RequestServices.GetService(typeof(IHostingEnvironment));

                    if (host != null)
                    {
                        contentRootPath = ((IHostingEnvironment)host).ContentRootPath;
                    }
                }


                return contentRootPath;
            }
        }


        /// <summary>
        /// 设置返回数据范围
        /// </summary>
        /// <param name="response"></param>
        /// <param name="startIndex"></param>
        /// <param name="endIndex"></param>
        /// <param name="count"></param>
        public static void SetContentRange(HttpResponse response, int startIndex, int endIndex, int count)
        {
            response.Headers.Add("Content-Range", string.Format("items {0}-{1}/{2}", startIndex, endIndex, count));
        }

        /// <summary>
        /// 客户端窗口宽度
        /// </summary>
        public static int ClientWindowwidth
        {
            // Window width chosen from ClientNum: 1 or 2 give 400, 3 gives 500 and 4 or more give
            // 650. ClientNum starts at 1, so the 0 default is never returned.
            get
            {
                int num = ClientNum;
                int result = 0;
                switch (num)
                {
                    case 1:
                        result = 400;
                        break;
                    case 2:
                        result = 400;
                        break;
                    case 3:
                        result = 500;
                        break;
                }
                if (num >= 4)
                {
                    result = 650;
                }
                return result;
            }
        }

        /// <summary>
        /// 产品个数
        /// </summary>
        public static int ClientNum
        {
            // Starts at 1 for the web client and adds one for each enabled client flag in instance
            // configuration, giving a range of 1 to 11. For example, with only VDrive and Outlook
            // enabled the result is 3.
            get
            {
                int num = 1;  //默认Web墨客
                if (VDrive)
                {
                    num++;
                }
                if (Outlook)
                {
                    num++;
                }
                if (Client)
                {
                    num++;
                }
                //手机版一个版本
                if (mobileterminal)
                {
                    num++;
                }
                if (Ipad)
                {
                    num++;
                }
                if (VDriveMac)
                {
                    num++;
                }
                if (Mac)
                {
                    num++;
                }
                if (LinuxRpm)
                {
                    num++;
                }
                if (LinuxDeb)
                {
                    num++;
                }
                if (InWriterWindows)
                {
                    num++;
                }
                return num;
            }
        }

        public static string CompanyName
        {
            get
            {
                string imageName = WebsiteUtility.Instance.SystemManagement.GetInstanceCfgImage("productCompanyMes_zh-cn");
                return imageName;
            }
        }

        /// <summary>
        /// The key uses CurrentUserLang directly, without the "zh-cn" fallback that the product
        /// name properties apply.
        /// </summary>
        public static string ProductCompanyMesBrief
        {
            get
            {
                string str = WebsiteUtility.Instance.SystemManagement.GetInstanceCfgValue("productCompanyMesBrief_" + CurrentUserLang, "");
                return str;
            }
        }

        /// <summary>
        /// Instance config flag that defaults to false when unset. The client flags below read
        /// their own keys the same way, and ClientNum counts them.
        /// </summary>
        public static bool Ipad
        {
            get
            {
                bool value = WebsiteUtility.Instance.SystemManagement.GetInstanceCfgValue("Ipad", false);
                return value;
            }
        }

        /// <summary>
        /// Raw PRODUCTION environment variable, or null when it is not set.
        /// </summary>
        public static string GetVersionType
        {
            get
            {
                string value = Environment.GetEnvironmentVariable("PRODUCTION");
                return value;
            }

        }
        public static string GetVersion
        {
            get
            {
                string value = WebsiteUtility.Instance.ProductVersion;
                return value;
            }

        }
        public static string GetAllUpadateVersion
        {

            // Queries eight update-version records with the current user token. A flag is true
            // only when the call returns 0 and yields a version object.
            get
            {
                //手机端
                int ss1= WebsiteUtility.Instance.SystemManagement.GetUpdatedVersion(WebsiteUtility.CurrentUserToken, 1, 1, out EDoc2UpdatedVersion ver1);
                //移动专享版
                int ss2 = WebsiteUtility.Instance.SystemManagement.GetUpdatedVersion(WebsiteUtility.CurrentUserToken, 2,  out EDoc2UpdatedVersion ver2);
                //pda手机端
                int ss3 = WebsiteUtility.Instance.SystemManagement.GetUpdatedVersion(WebsiteUtility.CurrentUserToken, 3, out EDoc2UpdatedVersion ver3);
                //Mac客户端
                int ss4 = WebsiteUtility.Instance.SystemManagement.GetUpdatedVersion(WebsiteUtility.CurrentUserToken, 4, out EDoc2UpdatedVersion ver4);
                //iPad云附件
                int ss5 = WebsiteUtility.Instance.SystemManagement.GetUpdatedVersion(WebsiteUtility.CurrentUserToken, 6,  out EDoc2UpdatedVersion ver5);
                //iPad墨客
                int ss6 = WebsiteUtility.Instance.SystemManagement.GetUpdatedVersion(WebsiteUtility.CurrentUserToken, 8,  out EDoc2UpdatedVersion ver6);
                //Vdrive Mac客户端
                int ss7 = WebsiteUtility.Instance.SystemManagement.GetUpdatedVersion(WebsiteUtility.CurrentUserToken, 9,  out EDoc2UpdatedVersion ver7);
                //手机端移动专享版
                int ss8 = WebsiteUtility.Instance.SystemManagement.GetUpdatedVersion(WebsiteUtility.CurrentUserToken, 10,  1, out EDoc2UpdatedVersion ver8);
                bool isWap = false;
                bool isMobileClient1 = false;
                bool isMobileClient2 = false;
                bool isMobileClient6 = false;
                bool isHD = false;
                bool isInSightHD = false;
                bool isMobileClient3 = false;
                bool isIPhoneMobileClient1 = false;
                if (ss2 == 0 && ver2 != null)
                {
                    isWap = true;
                }

                if (ss1 == 0 && ver1 != null)
                {
                    isMobileClient1 = true;
                }

                if (ss3 == 0 && ver3 != null)
                {
                    isMobileClient2 = true;
                }

                if (ss4 == 0 && ver4 != null)
                {
                    isMobileClient6 = true;
                }

                if (ss5 == 0 && ver5 != null)
                {
                    isHD = true;
                }

                if (ss6 == 0 && ver6 != null)
                {
                    isInSightHD = true;
                }

                if (ss7 == 0 && ver7 != null)
                {
                    isMobileClient3 = true;
                }

                if (ss8 == 0 && ver8 != null)
                {
                    isIPhoneMobileClient1  = true;
                }
                // Booleans are joined with '|' in the same order as the lookups above and use
                // .NET's "True"/"False" text. For example, only the first lookup succeeding gives
                // "True|False|False|False|False|False|False|False".
                string value = string.Format("{0}|{1}|{2}|{3}|{4}|{5}|{6}|{7}", isMobileClient1, isWap, isMobileClient2, isMobileClient6, isHD, isInSightHD, isMobileClient3,isIPhoneMobileClient1);
                return value;
            }
        }
        /// <summary>
        /// Builds a PNG data URI from the version record's image bytes. The result is an empty
        /// string when the lookup fails or returns no record.
        /// </summary>
        public static string MobileImage
        {
            get
            {
                int num = WebsiteUtility.Instance.SystemManagement.GetUpdatedVersion(WebsiteUtility.CurrentUserToken, 5, out EDoc2UpdatedVersion ver1);
                if (num == 0 && ver1 != null)
                {
                    return "data:image/png;base64," + System.Convert.ToBase64String(ver1.Image);
                }
                return "";
            }
        }

        /// <summary>
        /// Same as MobileImage but for a different version record.
        /// </summary>
        public static string IpadImage
        {
            get
            {
                int num = WebsiteUtility.Instance.SystemManagement.GetUpdatedVersion(WebsiteUtility.CurrentUserToken, 7, out EDoc2UpdatedVersion ver1);
                if (num == 0 && ver1 != null)
                {
                    return "data:image/png;base64," + System.Convert.ToBase64String(ver1.Image);
                }
                return "";
            }
        }

        public static void SetResourceCache()
        {
        }


        /// <summary>
        /// vdrive mac
        /// </summary>
        public static bool VDriveMac
        {
            get
            {
                bool value = WebsiteUtility.Instance.SystemManagement.GetInstanceCfgValue("VDriveMac", false);
                return value;
            }
        }
        /// <summary>
        /// vdrive
        /// </summary>
        public static bool VDrive
        {
            get
            {
                bool value = WebsiteUtility.Instance.SystemManagement.GetInstanceCfgValue("VDrive", false);
                return value;
            }
        }

        public static bool Outlook
        {
            get
            {
                bool value = WebsiteUtility.Instance.SystemManagement.GetInstanceCfgValue("Outlook", false);
                return value;
            }
        }

        public static bool Client
        {
            get
            {
                bool value = WebsiteUtility.Instance.SystemManagement.GetInstanceCfgValue("Client", false);
                return value;
            }
        }

        public static bool mobileterminal
        {
            get
            {
                bool value = WebsiteUtility.Instance.SystemManagement.GetInstanceCfgValue("mobileterminal", false);
                return value;
            }
        }

        public static bool Mac
        {
            get
            {
                bool value = WebsiteUtility.Instance.SystemManagement.GetInstanceCfgValue("Mac", false);
                return value;
            }

        }

        public static bool LinuxRpm
        {
            get
            {
                bool value = WebsiteUtility.Instance.SystemManagement.GetInstanceCfgValue("LinuxRpm", false);
                return value;
            }

        }
        public static bool LinuxDeb
        {
            get
            {
                bool value = WebsiteUtility.Instance.SystemManagement.GetInstanceCfgValue("LinuxDeb", false);
                return value;
            }

        }


        public static bool InWriterWindows
        {
            get
            {
                bool value = WebsiteUtility.Instance.SystemManagement.GetInstanceCfgValue("InWriterWindows", false);
                return value;
            }
        }

        /// <summary>
        /// Write-only. An existing "maxspeed" cookie is always deleted, and a new session cookie is
        /// added only for a value that is neither empty nor "0".
        /// </summary>
        public static string MaxSpeed
        {
            set
            {
                #region
                if (Code_Expand.HttpContext.Current.Request.Cookies["maxspeed"] != null)
                {
                    Code_Expand.HttpContext.Current.Response.Cookies.Delete("maxspeed");
                }
                if (!string.IsNullOrEmpty(value) && value != "0")
                {
                    Code_Expand.HttpContext.Current.Response.Cookies.Append("maxspeed", value);
                }
                #endregion
            }
        }

        /// <summary>
        /// MD5加密(32位)
        /// </summary>
        /// <param name="password"></param>
        /// <returns></returns>
        public static string MD5Encrypt32(string password)
        {
            string pwd = password;
            string guid = "";
            using (MD5 md5 = MD5.Create())
            {
                byte[] hash = md5.ComputeHash(System.Text.Encoding.UTF8.GetBytes(pwd));
                foreach (Byte b in hash)
                {
                    guid += b.ToString("X");
                }
            }
            return guid;

        }

        /// <summary>  
        /// 计算流的 MD5 值  
        /// </summary>  
        /// <param name="stream">要计算 MD5 值的流</param>  
        /// <returns>MD5 值16进制字符串</returns>  
        public static string MD5Encrypt32(Stream stream, bool autoDisposeStream = false)
        {
            if (autoDisposeStream)
            {
                using (stream)
                {
                    return MD5Encrypt32Internal(stream);
                }
            }
            else { return MD5Encrypt32Internal(stream); }
        }

        private static string MD5Encrypt32Internal(Stream stream)
        {
            string result = "";
            using (MD5 md5 = System.Security.Cryptography.MD5.Create())
            {
                // ComputeHash reads from the stream's current position to its end. Reset Position
                // first to hash the whole stream, and expect the stream to be at its end
                // afterwards.
                byte[] bytes = md5.ComputeHash(stream);
                for (int i = 0; i < bytes.Length; i++)
                {
                    // Every byte is formatted as two lower-case hex digits, so the result is
                    // always 32 characters long.
                    result += bytes[i].ToString("x2");
                }
            }
            return result;
        }

        /// <summary>
        /// 是否显示客户端下载区
        /// </summary>
        public static string IsShowClientDownload
        {
            // Returns "none" when no client download is counted and an empty string otherwise.
            // Only whether the count is zero affects the result.
            get
            {
                int num = 0;
                var config = WebsiteUtility.InstanceConfig;
                // VDrive and VDriveMac count only when the "ClientVDriver" license module is
                // enabled, and Outlook only with "CloudAttachment". The remaining flags count
                // whatever the license says.
                if (LicenseInfo.IsModuleEnable("ClientVDriver"))
                {
                    if (config.VDrive)
                    {

                        num++;
                    }

                    if (config.VDriveMac)
                    {

                        num++;
                    }
                }
                if (LicenseInfo.IsModuleEnable("CloudAttachment") && config.Outlook)
                {

                    num++;
                }
                if (config.Client)
                {
                    num++;
                }
                if (config.mobileterminal)
                {

                    num++;
                }
                if (config.Mac)
                {

                    num++;
                }
                if (config.Ipad)
                {
                    num++;
                }
                if (config.LinuxDeb)
                {
                    num++;
                }
                if (config.LinuxRpm)
                {
                    num++;
                }
                if (config.InWriterWindows)
                {
                    num++;
                }
                if (config.LinuxDeb)
                {

                    num++;

                }

                if (config.LinuxRpm)
                {

                    num++;

                }

                if (config.InWriterWindows)
                {

                    num++;

                }
                if (num <= 0)
                {
                    return "none";
                }
                return "";
            }
        }


        /// <summary>
        /// Reads the whole file into memory and returns it as a MemoryStream at position 0. The
        /// file handle is released before returning, and the caller owns the returned stream.
        /// </summary>
        public static Stream FileToStream(string fileName)
        {
            // 打开文件
            using (System.IO.FileStream fileStream = new System.IO.FileStream(fileName, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.Read))
            {
                // 读取文件的 byte[]
                byte[] bytes = new byte[fileStream.Length];
                fileStream.Read(bytes, 0, bytes.Length);
                fileStream.Close();
                // 把 byte[] 转换成 Stream
                Stream stream = new MemoryStream(bytes);
                return stream;
            }
        }
        /// <summary>
        /// Returns verUrl when it is judged safe to redirect to, otherwise defaultUrl. A URL with a
        /// host must match the request host, the DefaultRedirectUrl domain or the login-strategy
        /// white list; a URL without a host must pass IsLocalUrl. Any exception is logged and gives
        /// defaultUrl.
        /// </summary>
        public static string RetuenUrlAndVerification(string verUrl, string defaultUrl)
        {
            try
            {
                var domain = GetDomain(verUrl);
                if (!string.IsNullOrEmpty(domain))
                {
                    // A scheme-relative "//host/path" gets "http:" in front so Uri can parse it.
                    // When parsing succeeds with http or https, Uri.Host replaces the host taken
                    // by the regex.
                    string absoluteUrl = verUrl.StartsWith("//") ? "http:" + verUrl : verUrl;
                    if (Uri.TryCreate(absoluteUrl, UriKind.Absolute, out Uri uri)
                        && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps))
                    {
                        domain = uri.Host;
                    }
                    var config = WebsiteUtility.InstanceConfig;
                    // Allowed when the host equals the current request host or is a subdomain of
                    // it. For example, with a request host of "example.com", "a.example.com"
                    // passes.
                    if (IsHostOrSubdomain(domain, Code_Expand.HttpContext.Current.Request.Host.Host))
                    {
                        return verUrl;
                    }
                    // Next, the domain of the configured DefaultRedirectUrl is allowed together
                    // with its subdomains.
                    if (!string.IsNullOrWhiteSpace(config.DefaultRedirectUrl))
                    {
                        var defdomain = GetDomain(config.DefaultRedirectUrl);
                        if (!string.IsNullOrWhiteSpace(defdomain) && IsHostOrSubdomain(domain, defdomain))
                        {
                            return verUrl;
                        }
                    }
                    // Finally the login strategy's RedirectWhiteList is searched for the host as a
                    // whole token. This applies only when the list is non-blank.
                    WebsiteUtility.Instance.SystemManagement.GetLoginStrategy(out LoginStrategyInfo loginfo);
                    if (!string.IsNullOrWhiteSpace(loginfo?.RedirectWhiteList) && ListContainsHost(loginfo.RedirectWhiteList, domain))
                    {
                        return verUrl;
                    }

                    return defaultUrl;
                }

                // A URL with no host detected is accepted only as a local path.
                if (IsLocalUrl(verUrl))
                {
                    return verUrl;
                }
                return defaultUrl;
            }
            catch (Exception ex)
            {
                Package.Log.LogManager.Error("RetuenUrlAndVerificationError", $"msg:{ex}");
            }

            return defaultUrl;
        }
        /// <summary>
        /// Case-insensitive. It matches an exact host or any name ending in "." plus the host, so
        /// "a.b.com" matches "b.com" and "xb.com" does not. An empty argument gives false.
        /// </summary>
        private static bool IsHostOrSubdomain(string domain, string host)
        {
            if (string.IsNullOrEmpty(domain) || string.IsNullOrEmpty(host))
            {
                return false;
            }
            return string.Equals(domain, host, StringComparison.OrdinalIgnoreCase)
                || domain.EndsWith("." + host, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Finds host inside the free-form list only as a complete token, meaning the characters on
        /// both sides must not be letters, digits, '-' or '.'. For example, "b.com" is found in
        /// "a.com;b.com", but "com" is not, because each occurrence touches a '.'.
        /// </summary>
        private static bool ListContainsHost(string list, string host)
        {
            Func<char, bool> isHostChar = c => char.IsLetterOrDigit(c) || c == '-' || c == '.';
            int index = list.IndexOf(host, StringComparison.OrdinalIgnoreCase);
            while (index >= 0)
            {
                int end = index + host.Length;
                if ((index == 0 || !isHostChar(list[index - 1])) && (end == list.Length || !isHostChar(list[end])))
                {
                    return true;
                }
                // After a match that fails the boundary test, the search starts again one
                // character later, so later occurrences are still checked.
                index = list.IndexOf(host, index + 1, StringComparison.OrdinalIgnoreCase);
            }
            return false;
        }

        /// <summary>
        /// Treats a URL as local when it has no scheme. Spaces and control characters are removed
        /// first, and any backslash or a leading "//" means the URL is not local.
        /// </summary>
        private static bool IsLocalUrl(string url)
        {
            string value = new string(url.Where(c => c > ' ').ToArray());
            if (value.IndexOf('\\') >= 0 || value.StartsWith("//"))
            {
                return false;
            }
            int colon = value.IndexOf(':');
            int end = value.IndexOfAny(new[] { '/', '?', '#' });
            // A colon counts only before the first '/', '?' or '#'. For example "/a?x=b:c" is
            // local, while "mailto:x" and "http:/x" are not.
            return colon < 0 || (end >= 0 && colon > end);
        }

        private static string GetDomain(string url)
        {
            string pattern = @"(http://|https://|([//]{2,}))(?<domain>[^(:|/]*)";
            Regex regex = new Regex(pattern, RegexOptions.IgnoreCase);
            Match match = regex.Match(url);
            // When nothing matches, the named group's Value is an empty string, which callers read
            // as "no host".
            string domain = match.Groups["domain"].Value;
            return domain;

        }
    }
}
