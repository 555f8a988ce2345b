/*
 * Defines the general and mobile downloaders, the serializable download information types, and a
 * zip progress record. Each downloader's GetDownloadInfo creates its own DownloadInfo subtype and
 * fills it through the base SetDownloadInfo. The matching constructor hands such an info object
 * back to the base constructor, so the info can recreate a downloader of the same kind. The mobile
 * downloader also replaces the download message with a preview message sent on a background task.
 * ZipStatus reports progress of a packaging job and estimates remaining time from the size zipped
 * since its previous read.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using MelvoZa.Api.Region;
using MelvoZa.Downloader.Model;

/*
 * Download/Publish
 */
namespace MelvoZa.Website.Download.Downloader
{
    /// <summary>
    /// 通用下载
    /// </summary>
    public class GeneralDownloader : DownloaderBase
    {
        public GeneralDownloader()
        {
        }

        public GeneralDownloader(GeneralDownloadInfo downloadInfo)
            : base(downloadInfo)
        { }

        /// <summary>
        /// 取得下载信息
        /// </summary>
        public override DownloadInfo GetDownloadInfo()
        {
            var downloadInfo = new GeneralDownloadInfo();
            SetDownloadInfo(downloadInfo);
            return downloadInfo;
        }
    }

    /// <summary>
    /// 手机下载
    /// </summary>
    public class MobileDownloader : DownloaderBase
    {
        public MobileDownloader() { }

        public MobileDownloader(MobileDownloadInfo downloadInfo)
            : base(downloadInfo)
        {
        }

        /// <summary>
        /// 发送消息
        /// </summary>
        /// <param name="downloadDocInfo">下载的文档信息</param>
        protected override void SendDownloadMessage(DownloadDocInfo downloadDocInfo)
        {
            // The message is sent on a task that is started and not awaited, so the download goes
            // on without waiting, and the task's exceptions do not reach the caller.
            Task.Factory.StartNew(() =>
            {
                // A FileVerId of 0, or one equal to the document's version, sends the plain
                // preview message. Any other value, e.g. 5 against a document at version 7, sends
                // the version message with 5.
                if (FileVerId == 0 || FileVerId == downloadDocInfo.FileVerId)
                {
                    RegionApi.SendPreviewMessage(Token, downloadDocInfo.FileId, UserHostAddress, string.Empty);
                }
                else
                {
                    RegionApi.SendPreviewFileVersionMessage(Token, downloadDocInfo.FileId, UserHostAddress, FileVerId);
                }
            });
        }

        /// <summary>
        /// 取得下载信息
        /// </summary>
        public override DownloadInfo GetDownloadInfo()
        {
            var downloadInfo = new MobileDownloadInfo();
            SetDownloadInfo(downloadInfo);
            return downloadInfo;
        }
    }

    /// <summary>
    /// 下载信息
    /// </summary>
    [Serializable]
    public class DownloadInfo
    {
        /// <summary>
        /// 是否需要进行水印
        /// </summary>
        public string NotWatermark { get; set; }

        /// <summary>
        /// 无法下载
        /// </summary>
        public string Notfile { get; set; }

        public int FileVerId { get; set; }

        #region 标识下载的WorkId
        public string RegionHash { get; set; }
        #endregion

        #region 标识是不是打包下载
        public string TaskId { get; set; }
        #endregion
    }

    ///<summary>
    /// 通用下载信息
    ///</summary>
    [Serializable]
    public class GeneralDownloadInfo : DownloadInfo
    {
    }

    /// <summary>
    /// 驱动下载信息
    /// </summary>
    [Serializable]
    public class VDriverDownloadInfo : DownloadInfo
    {
    }

    /// <summary>
    /// 手机下载信息
    /// </summary>
    [Serializable]
    public class MobileDownloadInfo : DownloadInfo
    {
    }

    /// <summary>
    /// 公开发布下载信息
    /// </summary>
    [Serializable]
    public class PublishDownloadInfo : DownloadInfo
    {
        /// <summary>
        /// 下载码
        /// </summary>
        public string Code { get; set; }

        /// <summary>
        /// 验证码
        /// </summary>
        public string VerifyCode { get; set; }
    }

    /// <summary>
    /// 附件下载信息
    /// </summary>
    [Serializable]
    public class AttachmentDownloadInfo : DownloadInfo
    {
    }

    /// <summary>
    /// 公共分享下载信息
    /// </summary>
    [Serializable]
    public class ShareDownloadInfo : DownloadInfo
    {
    }

    /// <summary>
    /// 打包状态
    /// </summary>
    [Serializable]
    public class ZipStatus
    {
        /// <summary>
        /// 上一次的时间
        /// </summary>
        private DateTime prezipTime = DateTime.Now;

        /// <summary>
        /// 开始时间
        /// </summary>
        private DateTime startTime = DateTime.Now;

        /// <summary>
        /// Holds ZipedSize as of the last RemainTime read that saw progress; together with
        /// prezipTime it marks the start of the interval the next estimate measures.
        /// </summary>
        private long prevzipedSize;

        /// <summary>
        /// 要打包的文件的ID
        /// </summary>
        public List<int> FileIds { get; set; }

        /// <summary>
        /// 压缩名
        /// </summary>
        public string ZipName { get; set; } = string.Empty;

        /// <summary>
        /// 当前压缩的文件名
        /// </summary>
        public string CurrentFileName { get; set; } = string.Empty;

        /// <summary>
        /// 剩余时间
        /// </summary>
        public string RemainTime
        {
            // Each read that sees progress resets prevzipedSize and prezipTime, so the estimate
            // uses the rate since the previous read; a read with no progress since then returns
            // "-1".
            get
            {
                TimeSpan span = DateTime.Now - prezipTime;
                var concertTime = span.Ticks;
                long time = 1;
                if (ZipedSize - prevzipedSize > 0)
                {
                    // Integer division runs first, then the result scales the elapsed ticks. For
                    // example, TotalSize 1000, ZipedSize 400, previous 200 and 2 seconds elapsed
                    // give 600 / 200 = 3, times 20,000,000 ticks, which is 6 seconds.
                    time = (TotalSize - ZipedSize) / (ZipedSize - prevzipedSize) * concertTime;
                    prevzipedSize = ZipedSize;
                    prezipTime = DateTime.Now;
                    // A negative result, when ZipedSize exceeds TotalSize, is clamped to 1 tick,
                    // which formats as 00:00:00.
                    if (time < 0)
                    {
                        time = 1;
                    }
                }
                else
                {
                    return "-1";
                }
                // The tick count is formatted as a time of day, so 6 seconds prints as 00:00:06.
                return new DateTime(time).ToString("HH:mm:ss");
            }
        }

        /// <summary>
        /// 已经过去的时间（毫秒）
        /// </summary>
        public long pastTime => (long)(DateTime.Now - startTime).TotalMilliseconds;

        /// <summary>
        /// 当前文件位置
        /// </summary>
        public long CurrentPosition { get; set; }

        /// <summary>
        /// 当前文件大小
        /// </summary>
        public long CurrentFileSize { get; set; }

        /// <summary>
        /// 文件总大小
        /// </summary>
        public long TotalSize { get; set; }

        /// <summary>
        /// 压缩文件大小
        /// </summary>
        public long ZipedSize { get; set; }

        /// <summary>
        /// 状态
        /// </summary>
        public string Status { get; set; } = string.Empty;

        /// <summary>
        /// 异常信息
        /// </summary>
        public string Ex { get; set; } = string.Empty;
    }
}
