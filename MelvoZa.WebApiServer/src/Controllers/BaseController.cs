using System;
using MelvoZa.AppService.Xss;
using MelvoZa.Common.Cache;
using MelvoZa.Dto.Common;
using MelvoZa.WebApiServer.Models;
using Microsoft.AspNetCore.Mvc;

namespace MelvoZa.WebApiServer.Controllers
{
    /// <summary>
    /// Base of the website's controllers.
    /// </summary>
    public class BaseController : Microsoft.AspNetCore.Mvc.Controller
    {
        private const string SessionCookieName = "sessionCacheId";

        /// <summary>
        /// Values kept for one browser (cookie "sessionCacheId") for half an hour.
        /// </summary>
        private static readonly EDoc2CacheManager sessionCache = new EDoc2CacheManager(new CacheConfig { CacheName = "sessionCache", ExpiredSeconds = 1800 });

        /// <summary>
        /// The separator of the folder and file paths (paths of ids, such as "1\5\9").
        /// </summary>
        protected const char PathSeparator = '\\';

        /// <summary>
        /// The browser's session id; a new one is made (and sent as a cookie) when the request has none.
        /// </summary>
        private string SessionCacheId
        {
            get
            {
                string id = HttpContext.Items[SessionCookieName] as string ?? Request.Cookies[SessionCookieName];
                if (string.IsNullOrEmpty(id))
                {
                    id = Guid.NewGuid().ToString("N");
                    Response.Cookies.Append(SessionCookieName, id);
                }
                HttpContext.Items[SessionCookieName] = id;
                return id;
            }
        }

        /// <summary>
        /// The value kept under key for this browser; null when there is none.
        /// </summary>
        protected string GetSessionCache(string key)
        {
            return sessionCache.Get(SessionCacheId + ":" + key) as string;
        }

        protected void SetSessionCache(string key, string value)
        {
            sessionCache.Add(SessionCacheId + ":" + key, value);
        }

        /// <summary>
        /// The JSON answer of an operation: code 0 when it succeeded, else the given state.
        /// </summary>
        protected JsonResult OperationJsonResult(bool successed, string msg, StateCode state)
        {
            return OperationJsonResult(new OperationResult { successed = successed, msg = msg, code = successed ? 0 : (int)state });
        }

        protected JsonResult OperationJsonResult(OperationResult result)
        {
            return new JsonResult(result);
        }

        /// <summary>
        /// The name of the first query or form value that carries a script tag; empty when there is none.
        /// </summary>
        protected string FilterRequest()
        {
            return FieldXssFilterAttribute.FindScriptValue(Request);
        }
    }
}
