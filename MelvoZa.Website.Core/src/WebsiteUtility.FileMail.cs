namespace MelvoZa.Website
{
    public static partial class WebsiteUtility
    {
        /// <summary>
        /// The path the website is served under ("/" at the root).
        /// </summary>
        public static string InstanceAppPath
        {
            get
            {
                string pathBase = Code_Expand.HttpContext.Current?.Request.PathBase.Value;
                return string.IsNullOrEmpty(pathBase) ? "/" : pathBase;
            }
        }
    }
}
