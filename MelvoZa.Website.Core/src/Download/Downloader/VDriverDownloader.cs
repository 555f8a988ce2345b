/*
 * VDriverDownloader
 */
namespace MelvoZa.Website.Download.Downloader
{
    /// <summary>
    /// 驱动下载
    /// </summary>
    public class VDriverDownloader : DownloaderBase
    {
        public VDriverDownloader()
        {

        }

        public VDriverDownloader(VDriverDownloadInfo downloadInfo)
            : base(downloadInfo)
        {
        }

        /// <summary>
        /// 获取下载信息
        /// </summary>
        public override DownloadInfo GetDownloadInfo()
        {
            // Returns a VDriverDownloadInfo filled by the base SetDownloadInfo; passing it to the
            // VDriverDownloader(VDriverDownloadInfo) constructor hands it back to the base
            // constructor to rebuild the downloader.
            var downloadInfo = new VDriverDownloadInfo();
            SetDownloadInfo(downloadInfo);
            return downloadInfo;
        }
    }
}
