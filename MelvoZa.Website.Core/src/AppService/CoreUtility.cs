using System;
using System.Text;
using MelvoZa;

namespace MelvoZa.AppService
{
    /// <summary>
    /// Small helpers of the application services.
    /// </summary>
    public static class CoreUtility
    {
        /// <summary>
        /// The "default" document instance (WebsiteUtility.Instance).
        /// </summary>
        public static IEDoc2Instance Instance
        {
            get { return Website.WebsiteUtility.Instance; }
        }

        /// <summary>
        /// Decodes a Base64 text of UTF-8 bytes.
        /// </summary>
        public static string Base64Decode(string value)
        {
            return Encoding.UTF8.GetString(Convert.FromBase64String(value));
        }
    }
}
