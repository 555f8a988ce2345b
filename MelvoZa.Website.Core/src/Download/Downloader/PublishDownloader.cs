/*
 * Downloads publicly published documents and carries a download code and a verify code alongside
 * the base download state. The parameterless constructor reads them from the form field code and
 * the query value verify. The info constructor copies them from a PublishDownloadInfo, and
 * GetDownloadInfo writes them back, so the two round-trip.
 */
using System.Threading.Tasks;
using MelvoZa.Api.Region;
using MelvoZa.Downloader.Model;

/*
 * Publish
 */
namespace MelvoZa.Website.Download.Downloader
{
    /// <summary>
    /// 公开发布文档下载
    /// </summary>
    public class PublishDownloader : DownloaderBase
    {
        public PublishDownloader()
        {
            Code = PageHelper.GetFormValue("code", string.Empty);
            VerifyCode = PageHelper.GetQueryStringValue("verify", string.Empty);
        }

        public PublishDownloader(PublishDownloadInfo downloadInfo)
            : base(downloadInfo)
        {
            Code = downloadInfo.Code;
            VerifyCode = downloadInfo.VerifyCode;
        }

        /// <summary>
        /// code
        /// </summary>
        public string Code { get; set; }

        /// <summary>
        /// 验证码
        /// </summary>
        public string VerifyCode { get; set; }

        /// <summary>
        /// 发送消息
        /// </summary>
        /// <param name="downloadDocInfo">下载的文档信息</param>
        protected override void SendDownloadMessage(DownloadDocInfo downloadDocInfo)
        {
            Task.Factory.StartNew(() =>
            {
                // A download message carrying Code is sent in the background only when NeedMessage
                // is set and FileVerId is 0 or equal to the document's own version.
                if (NeedMessage && (FileVerId == 0 || FileVerId == downloadDocInfo.FileVerId))
                {
                    RegionApi.SendDownloadMessage(Token, downloadDocInfo.FileId, false, UserHostAddress, Code);
                }
            });
        }

        /// <summary>
        /// 取得下载信息
        /// </summary>
        public override DownloadInfo GetDownloadInfo()
        {
            var downloadInfo = new PublishDownloadInfo();
            SetDownloadInfo(downloadInfo);
            downloadInfo.Code = Code;
            downloadInfo.VerifyCode = VerifyCode;
            return downloadInfo;
        }
    }
}
