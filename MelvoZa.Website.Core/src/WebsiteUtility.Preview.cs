namespace MelvoZa.Website
{
    public static partial class WebsiteUtility
    {
        /// <summary>
        /// The browser platforms a preview names (value browserPlatform): a computer, a phone app, a mobile web page.
        /// </summary>
        public const int PlatformPC = 1;

        public const int PlatformPnone = 2;

        public const int PlatformH5 = 4;
    }
}
