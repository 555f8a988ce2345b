using Microsoft.AspNetCore.Http;

namespace MelvoZa.Website.WebControls
{
    /// <summary>控件渲染</summary>
    public class RichClientControl
    {
        /// <summary>当前上下文</summary>
        public HttpContext Context
        {
            get { return Code_Expand.HttpContext.Current; }
        }


        /// <summary>
        /// The token the call runs under: the one the request carries (WebsiteUtility.CurrentUserToken).
        /// </summary>
        protected string GetTokenByCondition()
        {
            return WebsiteUtility.CurrentUserToken;
        }

        /// <summary>获取当前请求地址</summary>
        /// <returns></returns>
        public string GetRawUrl()
        {
            var context = Context;
            return string.Format("{0}://{1}{2}{3}", context.Request.Scheme, context.Request.Host, context.Request.Path, context.Request.QueryString);
        }
    }
}
