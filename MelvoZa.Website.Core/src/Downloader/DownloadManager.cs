using System;
using System.Text;
using System.Threading.Tasks;
using MelvoZa.Common.Cache;
using MelvoZa.Common.Cache.CacheDependency;
using MelvoZa.Downloader.Model;
using MelvoZa.Website.Download.Downloader;
using Newtonsoft.Json;

namespace MelvoZa.Downloader
{
    /// <summary>
    /// Runs downloads from the results of their checks.
    /// </summary>
    public class DownloadManager
    {
        public static DownloadManager Downloader { get; } = new DownloadManager();

        /// <summary>
        /// Downloads what the request's check result ("regionHash") names, to the response: one file as it is,
        /// several as a zip in the temp folder.
        /// </summary>
        public Task<int> Download()
        {
            return CreateDownloader().Download();
        }

        /// <summary>
        /// Downloads as a task whose zip progress GetZipStatus tells; async builds the zip in the background.
        /// </summary>
        public Task<int> Download(string taskId, bool async)
        {
            DownloaderBase downloader = CreateDownloader();
            downloader.ZipGuid = taskId;
            downloader.Async = async;
            return downloader.Download();
        }

        /// <summary>
        /// The zip progress of a download task; null when there is no such task.
        /// </summary>
        public ZipStatus GetZipStatus(string taskId)
        {
            return new EDoc2CacheManager("zipCache", true)[taskId] as ZipStatus;
        }

        /// <summary>
        /// The downloader of the request, chosen as its check is: a publish code, a share code, or a plain
        /// download.
        /// </summary>
        internal static DownloaderBase CreateDownloader()
        {
            if (!string.IsNullOrEmpty(Website.PageHelper.GetFormValue("code", string.Empty)))
            {
                return new PublishDownloader();
            }
            if (!string.IsNullOrEmpty(Website.PageHelper.GetQueryStringValue("shareCode", string.Empty)))
            {
                return new ShareDownloader();
            }
            return new GeneralDownloader();
        }

        /// <summary>
        /// The check result a download hash names: the hash is the cache key, followed for a single file by
        /// "|" and the result itself in Base64 (read when this node's cache lacks it), or by "z" for IE.
        /// GetCount tells how often the result was fetched before. 633 when the hash names no result.
        /// </summary>
        public int GetDownloadCheckInfo(string regionHash, out DownLoadCheckResult downLoadCheckResult)
        {
            string[] parts = regionHash.Split('|');
            string key = parts[0].TrimEnd('z');
            downLoadCheckResult = DownloaderCheckBase.DownloadInfoCache[key] as DownLoadCheckResult;
            if (downLoadCheckResult == null && parts.Length > 1)
            {
                string json = Encoding.UTF8.GetString(Convert.FromBase64String(parts[1]));
                downLoadCheckResult = JsonConvert.DeserializeObject<DownLoadCheckResult>(json);
            }
            if (downLoadCheckResult == null)
            {
                return 633;
            }
            string countKey = key + "_count";
            object count = DownloaderCheckBase.DownloadInfoCache[countKey];
            downLoadCheckResult.GetCount = count == null ? 0 : Convert.ToInt32(count);
            DownloaderCheckBase.DownloadInfoCache.Add(countKey, downLoadCheckResult.GetCount + 1, new ExpirationCacheDependency(DateTime.Now.AddMinutes(10)));
            return 0;
        }
    }
}
