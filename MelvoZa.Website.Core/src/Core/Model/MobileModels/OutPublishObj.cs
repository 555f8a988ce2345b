using System;

namespace MelvoZa.Website.Core.Model.MobileModels
{
    /// <summary>
    /// Request to publish documents outside; unset flags stay false, and an unset time reads
    /// DateTime.MinValue.
    /// </summary>
    public class OutPublishObj
    {
        /// <summary>
        /// 分享文档集合
        /// </summary>
        public string opfile { get; set; }
        /// <summary>
        /// 预览
        /// </summary>
        public bool permPreview { get; set; }
        /// <summary>
        /// 下载
        /// </summary>
        public bool permDownload { get; set; }
        /// <summary>
        /// 期限
        /// </summary>
        public DateTime time { get; set; }
        /// <summary>
        /// 密码
        /// </summary>
        public string password { get; set; }
    }
}
