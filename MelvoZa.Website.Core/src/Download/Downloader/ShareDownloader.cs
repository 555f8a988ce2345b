/*
 * ShareDownloader
 */
namespace MelvoZa.Website.Download.Downloader
{
    /// <summary>
    /// 公共分享下载
    /// </summary>
    public class ShareDownloader : DownloaderBase
    {
        public ShareDownloader()
        {
        }

        public ShareDownloader(ShareDownloadInfo downloadInfo)
            : base(downloadInfo)
        {
        }

        /// <summary>
        /// 获取下载信息
        /// </summary>
        public override DownloadInfo GetDownloadInfo()
        {
            // Returns a ShareDownloadInfo filled by the base SetDownloadInfo; passing it to the
            // ShareDownloader(ShareDownloadInfo) constructor hands it back to the base constructor
            // to rebuild the downloader.
            var downloadInfo = new ShareDownloadInfo();
            SetDownloadInfo(downloadInfo);
            return downloadInfo;
        }
    }
}
