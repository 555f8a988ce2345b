using System;

namespace MelvoZa.Website.Core.Model.MobileModels
{
    /// <summary>
    /// Request to share documents. Recipient holds several recipients in one string, joined with
    /// ||. Each Perm flag grants one right and stays false unless set. An unset Time reads
    /// DateTime.MinValue.
    /// </summary>
    public class ShareObj
    {
        /// <summary>
        /// 分享文档集合
        /// </summary>
        public string OpFile { get; set; }
        /// <summary>
        /// 接收人（接受人采用數組||存放）
        /// </summary>
        public string Recipient { get; set; }
        /// <summary>
        /// 预览
        /// </summary>
        public bool PermPreview { get; set; }
        /// <summary>
        /// 打印
        /// </summary>
        public bool PermPrint { get; set; }
        /// <summary>
        /// 下载
        /// </summary>
        public bool PermDownload { get; set; }
        /// <summary>
        /// 编辑
        /// </summary>
        public bool PermEdit { get; set; }
        /// <summary>
        /// 是否邮件提醒
        /// </summary>
        public bool EmailMsg { get; set; }
        public string Message { get; set; }
        /// <summary>
        /// 期限
        /// </summary>
        public DateTime Time { get; set; }
    }
}
