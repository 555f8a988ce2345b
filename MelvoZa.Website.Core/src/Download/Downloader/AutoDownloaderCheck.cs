using MelvoZa.Downloader;

namespace MelvoZa.Website.Download.Downloader
{
    /// <summary>
    /// A download in one request: the request's check, then the download of what it allows.
    /// </summary>
    public class AutoDownloaderCheck
    {
        /// <summary>
        /// 0 when the download was written, else the code of the check or of the download.
        /// </summary>
        public int Download()
        {
            var (code, message, checkResult) = DownloaderCheckBase.GetCheckDownloader().Check();
            if (code != 0)
            {
                return code;
            }
            DownloaderBase downloader = DownloadManager.CreateDownloader();
            downloader.RegionHash = checkResult.RegionHash;
            return downloader.StartDownloadTask().Result;
        }
    }
}
