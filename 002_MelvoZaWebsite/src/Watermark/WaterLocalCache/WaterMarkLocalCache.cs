using System;
using System.IO;

namespace MelvoZa.Watermark.WaterLocalCache
{
    /// <summary>
    /// The local folder of watermark pictures. The pictures of the last run are deleted the first time the
    /// cache is used (at start), so a changed picture is never served from an old copy.
    /// </summary>
    public static class WaterMarkLocalCache
    {
        /// <summary>
        /// The folder, ending with a separator.
        /// </summary>
        public static readonly string subLocalPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "wwwroot", "external", "watercache", "localcache") + Path.DirectorySeparatorChar;

        /// <summary>
        /// True when pictures of the last run were found and deleted.
        /// </summary>
        public static bool IsDelete { get; } = DeleteLocalCache();

        private static bool DeleteLocalCache()
        {
            if (!Directory.Exists(subLocalPath))
            {
                return false;
            }
            Directory.Delete(subLocalPath, true);
            return true;
        }
    }
}
