using System.Net;

namespace MelvoZa.Website
{
    public static partial class WebsiteUtility
    {
        /// <summary>
        /// The text a user wrote made safe to show in a page: its markup characters encoded, so no tag or script
        /// in it runs.
        /// </summary>
        public static string FilterXss(string text)
        {
            return text == null ? null : WebUtility.HtmlEncode(text);
        }
    }
}
