namespace MelvoZa.Website
{
    public static partial class WebsiteUtility
    {
        /// <summary>
        /// Whether the request comes from inside the SDC secure container (the content-safe engine "SDC"), which names
        /// itself in the request's User-Agent.
        /// </summary>
        public static bool IsSDCIndetity
        {
            get { return Request.Headers["User-Agent"].ToString().Contains("SDC"); }
        }
    }
}
