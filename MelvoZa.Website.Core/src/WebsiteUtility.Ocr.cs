using MelvoZa.Api.Configuration;

namespace MelvoZa.Website
{
    public static partial class WebsiteUtility
    {
        /// <summary>
        /// The largest files OCR takes (setting "OcrMaxSize", "images,pdfs" in MB), or null when it isn't set.
        /// </summary>
        public static string ocrMaxSize
        {
            get { return ConfigManager.Get("OcrMaxSize", null); }
        }
    }
}
