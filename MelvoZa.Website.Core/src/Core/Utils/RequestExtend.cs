using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using CsQuery;
using CsQuery.ExtensionMethods;

namespace MelvoZa.Website.Core.Utils
{
    /// <summary>
    /// .Net Core 版的请求扩展操作
    /// </summary>
    public static class RequestExtend
    {
        /// <summary>
        /// 根据参数名，返回Request.Form或Request.QueryString中对应参数的值
        /// </summary>
        /// <param name="request">ASP.Net提供的Request对象</param>
        /// <param name="name">参数名</param>
        /// <returns>
        /// 返回参数值,如果未找到指定Key，则返回空字符串
        /// 此方法与Request[key]的区别：存在同名Key时优先返回表单值（POST方式提交的值）；Form中不存在时则返回QueryString，且避免返回Cookie中同名参数
        /// </returns>
        public static string Get(this HttpRequest request, string name)
        {
            // Form values take precedence over the query string, and the result is trimmed, so
            // whitespace-only input becomes empty.
            return PageHelper.GetFormValue(request, name, "").Trim();
        }

        /// <summary>
        /// 根据参数名，返回Request.Form或Request.QueryString中对应参数的值
        /// </summary>
        /// <param name="request">ASP.Net提供的Request对象</param>
        /// <param name="name">参数名</param>
        /// <param name="defaultValue">默认值</param>
        /// <returns>
        /// 返回参数值,如果未找到指定Key，则返回默认值
        /// 此方法与Request[key]的区别：存在同名Key时优先返回表单值（POST方式提交的值）；Form中不存在时则返回QueryString，且避免返回Cookie中同名参数
        /// </returns>
        public static string Get(this HttpRequest request, string name, string defaultValue)
        {
            return PageHelper.GetFormValue(request, name, defaultValue).Trim();
        }

        /// <summary>
        /// 根据参数名，返回Request.Form或Request.QueryString中对应参数的值
        /// 本方法过滤出LDAP敏感字符，用于登录操作，避免统一登录账号头部有非法字符.
        /// </summary>
        /// <param name="request">ASP.Net提供的Request对象</param>
        /// <param name="name">参数名</param>
        /// <param name="defaultValue">默认值</param>
        /// <returns>返回参数值,如果未找到指定Key，则返回空字符串</returns>
        public static string GetUNLDAP(this HttpRequest request, string name, string defaultValue = "")
        {
            // A null defaultValue becomes an empty string, so RegexReplace always receives a
            // non-null string.
            return request.Get(name, defaultValue ?? "").RegexReplace(LDAPPattern, "");   //LDAP敏感字符： (), &|, =&, *, !                
        }

        /// <summary>
        /// Each match is a run of ( ) = &amp; | * ! only, so neighbouring characters are
        /// kept; for example, "ab(cd" becomes "abcd".
        /// </summary>
        private static readonly string LDAPPattern = "[()=&|*!]+";
    }
}
