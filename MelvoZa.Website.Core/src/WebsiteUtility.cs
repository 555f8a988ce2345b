using System;
using System.Collections;
using System.Collections.Generic;
using System.Net;
using System.Reflection;
using log4net;
using MelvoZa.Dto.Org;
using MelvoZa.Website.Core.Model.VDriveModels;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Newtonsoft.Json;

namespace MelvoZa.Website
{
    /// <summary>
    /// What the website layer shares: the instance, the current request's user and token, settings.
    /// </summary>
    public static partial class WebsiteUtility
    {
        /// <summary>
        /// The MD5 of the text as 32 lower-case hex digits (keys of the download zips).
        /// </summary>
        public static string GetHash(string text)
        {
            return MelvoZa.Common.Cryptography.MD5Encode(text);
        }

        public static IEDoc2Instance _instance;

        /// <summary>
        /// The "default" document instance.
        /// </summary>
        public static IEDoc2Instance Instance
        {
            get
            {
                if (_instance == null)
                {
                    EDoc2Application.UniqueApplication.GetEDoc2Instance("default", out _instance);
                }
                return _instance;
            }
        }

        public static string InstanceName
        {
            get { return Instance.Name; }
        }

        /// <summary>
        /// The instance's settings.
        /// </summary>
        public static InstanceConfigInfo InstanceConfig
        {
            get { return Instance.InstanceConfiguration; }
        }

        /// <summary>
        /// The hosting environment (set by Startup).
        /// </summary>
        public static IWebHostEnvironment AppEnvironment { get; set; }

        /// <summary>
        /// The web root folder, ending with a separator (callers add a relative path to it).
        /// </summary>
        public static string WebRootPath
        {
            get { return AppEnvironment.WebRootPath.TrimEnd(System.IO.Path.DirectorySeparatorChar) + System.IO.Path.DirectorySeparatorChar; }
        }

        /// <summary>
        /// The address of a file of the shared storage's "external" folder, which the share-storage middleware serves:
        /// CombinePath("icon-backstrage-nav", "a.png") is "/external/icon-backstrage-nav/a.png".
        /// </summary>
        public static string CombinePath(params string[] paths)
        {
            return "/external/" + string.Join("/", paths);
        }

        /// <summary>
        /// The product edition the program runs as (environment variable PRODUCTION, such as "indrive").
        /// </summary>
        public static string versionType
        {
            get { return Environment.GetEnvironmentVariable("PRODUCTION") ?? string.Empty; }
        }

        /// <summary>
        /// The website's log.
        /// </summary>
        public static ILog Log
        {
            get
            {
                try
                {
                    return LogManager.GetLogger(MelvoZa.Package.Log.LogManager.RepositoryName, "Website");
                }
                catch (log4net.Core.LogException)
                {
                    return LogManager.GetLogger(typeof(WebsiteUtility));
                }
            }
        }

        private static HttpRequest Request
        {
            get { return Code_Expand.HttpContext.Current.Request; }
        }

        /// <summary>
        /// The token the request carries: query "token", form "token", cookie "token", then header "token".
        /// </summary>
        public static string CurrentUserToken
        {
            get
            {
                string token = Code_Expand.HttpContext.Current.Items["token"] as string;
                if (string.IsNullOrEmpty(token))
                {
                    token = RequestToken;
                }
                if (string.IsNullOrEmpty(token))
                {
                    token = CurrentUserCookieToken;
                }
                if (string.IsNullOrEmpty(token))
                {
                    token = Request.Headers["token"];
                }
                return token ?? string.Empty;
            }
            set
            {
                Code_Expand.HttpContext.Current.Items["token"] = value;
            }
        }

        /// <summary>
        /// The token of the browser's "token" cookie.
        /// </summary>
        public static string CurrentUserCookieToken
        {
            get { return Request.Cookies["token"] ?? string.Empty; }
        }

        /// <summary>
        /// The user of the current token, null when the token belongs to nobody.
        /// </summary>
        public static UserInfo CurrentUserInfo
        {
            get
            {
                UserInfo userInfo;
                Instance.OrgnizationManagement.GetCurrentUserInfo(CurrentUserToken, out userInfo, true);
                return userInfo;
            }
        }

        public static UserInfo CurrentUser
        {
            get { return CurrentUserInfo; }
        }

        /// <summary>
        /// The language of the request: query "lang", cookie "lang", the user's, the instance's, else "zh-cn"; set, the
        /// cookie "lang" of the answer.
        /// </summary>
        public static string CurUserLanguage
        {
            get
            {
                string lang = Request.Query["lang"];
                if (string.IsNullOrEmpty(lang))
                {
                    lang = Request.Cookies["lang"];
                }
                if (string.IsNullOrEmpty(lang) && !string.IsNullOrEmpty(CurrentUserToken))
                {
                    lang = CurrentUserInfo?.Lang;
                }
                if (string.IsNullOrEmpty(lang))
                {
                    lang = InstanceConfig.Language;
                }
                return string.IsNullOrEmpty(lang) ? "zh-cn" : lang.ToLower();
            }
            set
            {
                Code_Expand.HttpContext.Current.Response.Cookies.Append("lang", value);
            }
        }

        /// <summary>
        /// The client's address: the first of X-Forwarded-For, else the connection's.
        /// </summary>
        public static string UserHostAddress
        {
            get { return Common.HttpRequest.HttpWebResponseUtility.GetRequestIP(); }
        }

        /// <summary>
        /// The folder that holds the files' attachments.
        /// </summary>
        public static int AttachmentRootFolderId
        {
            get
            {
                int attachRootId;
                Instance.DocumentManagement.GetAttachRootId(out attachRootId);
                return attachRootId;
            }
        }

        /// <summary>
        /// Empty when the token the request passes is the one of the browser's "token" cookie (or one of them is
        /// missing); else the answer to give instead of the call: result 4, as for a token that belongs to nobody.
        /// </summary>
        public static string CheckTokenUnique()
        {
            string requestToken = RequestToken;
            string cookieToken = CurrentUserCookieToken;
            if (!string.IsNullOrEmpty(requestToken) && !string.IsNullOrEmpty(cookieToken) && requestToken != cookieToken)
            {
                return JsonConvert.SerializeObject(new Dictionary<string, object> { { "result", 4 } });
            }
            return string.Empty;
        }

        /// <summary>
        /// Forgets the cached top folders of the document tree, whose names follow the language. The names of the
        /// top folders (GetCompanyName, GetPersonalSpaceName) are read from the settings on each call, so nothing
        /// is kept to forget.
        /// </summary>
        public static void ClearDocumentTopNodeCache()
        {
        }

        /// <summary>
        /// The error answer of the dispatchers. ht["Exception"] is an error code or the exception that was thrown:
        /// the answer carries the code in "Exception" and "result" (an exception gives its WebApiException code,
        /// else 1) and, for an exception, its message in "message".
        /// </summary>
        public static Dictionary<string, object> GetExceptionResult(IDictionary ht)
        {
            var result = new Dictionary<string, object>();
            foreach (DictionaryEntry entry in ht)
            {
                result[entry.Key.ToString()] = entry.Value;
            }
            object error = ht["Exception"];
            if (error is Exception exception)
            {
                if (exception is TargetInvocationException && exception.InnerException != null)
                {
                    exception = exception.InnerException;
                }
                int code = exception is WebApiException webApiException ? webApiException.ErrorCode : 1;
                Log.Error(exception.ToString());
                result["Exception"] = code;
                result["result"] = code;
                result["message"] = exception.Message;
            }
            else
            {
                result["result"] = error;
            }
            return result;
        }

        /// <summary>
        /// The name of the company space in the request's language (setting "docFuncCompany_" + language).
        /// </summary>
        public static string GetCompanyName()
        {
            return Instance.SystemManagement.GetInstanceCfgValue("docFuncCompany_" + CurUserLanguage, string.Empty);
        }

        /// <summary>
        /// The name of the personal space in the request's language (setting "docFuncPersonal_" + language).
        /// </summary>
        public static string GetPersonalSpaceName()
        {
            return Instance.SystemManagement.GetInstanceCfgValue("docFuncPersonal_" + CurUserLanguage, string.Empty);
        }

        /// <summary>
        /// The name of the team space in the request's language (setting "docFuncTeam_" + language).
        /// </summary>
        public static string GetTeamSpaceName()
        {
            return Instance.SystemManagement.GetInstanceCfgValue("docFuncTeam_" + CurUserLanguage, string.Empty);
        }

        /// <summary>
        /// The MD5 of the password the visitor gave (request value "pwd") for the publication of the code.
        /// </summary>
        public static string CurrentPublishPwe(string code)
        {
            return MelvoZa.Common.Cryptography.MD5Encode(PageHelper.GetRequestValue("pwd"));
        }

        /// <summary>
        /// A file name as the Content-Disposition header takes it.
        /// </summary>
        public static string GetDownloadFileName(string fileName)
        {
            return Uri.EscapeDataString(fileName);
        }

        /// <summary>
        /// Whether the text is a GUID.
        /// </summary>
        public static bool IsGuidByParse(string text)
        {
            return Guid.TryParse(text, out Guid guid);
        }

        /// <summary>
        /// The block a file of this length is pushed to a client in: the whole file, at most 100 KB.
        /// </summary>
        public static int GetPushBlockLength(long fileLength)
        {
            return (int)Math.Max(1, Math.Min(fileLength, 102400));
        }

        private static string RequestToken
        {
            get
            {
                string token = Request.Query["token"];
                if (string.IsNullOrEmpty(token) && Request.HasFormContentType)
                {
                    token = Request.Form["token"];
                }
                return token;
            }
        }
    }
}
