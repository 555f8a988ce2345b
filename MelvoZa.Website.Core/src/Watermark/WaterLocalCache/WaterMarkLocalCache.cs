using System;
using System.Collections.Concurrent;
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

        /// <summary>
        /// The file versions whose watermark a user's page reported it could not show, by the user's token.
        /// </summary>
        public static readonly ConcurrentDictionary<string, ConcurrentDictionary<string, DateTime>> ErrorFileVerIds = new ConcurrentDictionary<string, ConcurrentDictionary<string, DateTime>>();

        public static void AddErrorFileVerId(string token, string fileVerId)
        {
            ErrorFileVerIds.GetOrAdd(token ?? "", _ => new ConcurrentDictionary<string, DateTime>())[fileVerId] = DateTime.Now;
        }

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
