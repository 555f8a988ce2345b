using System;
using System.ComponentModel;
using System.Linq;
using MelvoZa.Api.Configuration;
using Microsoft.AspNetCore.Http;

namespace MelvoZa.Website
{
    /// <summary>
    /// Reads the current request's values and the settings.
    /// </summary>
    public static class PageHelper
    {
        private static readonly IHttpContextAccessor accessor = new HttpContextAccessor();

        /// <summary>
        /// The request being served (null outside a request).
        /// </summary>
        private static HttpRequest Request
        {
            get { return accessor.HttpContext?.Request; }
        }

        /// <summary>
        /// A posted form value, else the query-string value of that name (null when neither has it).
        /// </summary>
        public static string GetFormValue(string name)
        {
            return GetFormValue(Request, name);
        }

        public static T GetFormValue<T>(string name, T defaultValue)
        {
            return GetStringValue(GetFormValue(Request, name), defaultValue);
        }

        /// <summary>
        /// The value of GetFormValue(name), else defaultValue (which may be null).
        /// </summary>
        public static object GetFormValue(string name, object defaultValue)
        {
            return GetFormValue(Request, name) ?? defaultValue;
        }

        public static T GetFormValue<T>(HttpRequest request, string name, T defaultValue)
        {
            return GetStringValue(GetFormValue(request, name), defaultValue);
        }

        /// <summary>
        /// A value of the query string, the posted form or the cookies, in this order (empty when none has it).
        /// </summary>
        public static string GetRequestValue(string name)
        {
            HttpRequest request = Request;
            if (request == null)
            {
                return string.Empty;
            }
            string value = request.Query[name];
            if (value == null && request.HasFormContentType)
            {
                value = request.Form[name];
            }
            if (value == null)
            {
                value = request.Cookies[name];
            }
            return value ?? string.Empty;
        }

        /// <summary>
        /// A value of the query string, the posted form, the cookies or the headers, in this order (empty when none has it).
        /// </summary>
        public static string GetRequestValueExA(string name)
        {
            string value = GetRequestValue(name);
            return value.Length > 0 || Request == null ? value : Request.Headers[name].ToString();
        }

        public static T GetRequestValue<T>(string name, T defaultValue)
        {
            return GetStringValue(GetRequestValue(name), defaultValue);
        }

        public static string GetQueryStringValue(string name)
        {
            return Request?.Query[name];
        }

        public static T GetQueryStringValue<T>(string name, T defaultValue)
        {
            return GetStringValue(GetQueryStringValue(name), defaultValue);
        }

        /// <summary>
        /// A setting through ConfigManager, converted to the default's type.
        /// </summary>
        public static T GetConfigurationSettingsValue<T>(string key, T defaultValue)
        {
            return GetStringValue(ConfigManager.Get(key), defaultValue);
        }

        /// <summary>
        /// Converts a text to the default's type; an empty or unconvertible text gives the default.
        /// </summary>
        public static T GetStringValue<T>(string value, T defaultValue)
        {
            if (string.IsNullOrEmpty(value))
            {
                return defaultValue;
            }
            try
            {
                return (T)TypeDescriptor.GetConverter(typeof(T)).ConvertFromInvariantString(value);
            }
            catch (Exception)
            {
                return defaultValue;
            }
        }

        /// <summary>
        /// The posted form as "name=value" pairs joined by '&amp;' (for the call log).
        /// </summary>
        public static string getFormParam()
        {
            HttpRequest request = Request;
            if (request == null || !request.HasFormContentType)
            {
                return string.Empty;
            }
            return string.Join("&", request.Form.Select(item => item.Key + "=" + item.Value));
        }

        private static string GetFormValue(HttpRequest request, string name)
        {
            if (request == null)
            {
                return null;
            }
            string value = null;
            if (request.HasFormContentType)
            {
                value = request.Form[name];
            }
            if (value == null)
            {
                value = request.Query[name];
            }
            return value;
        }
    }
}
