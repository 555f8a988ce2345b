namespace MelvoZa.Website.Core.OnlineEditing.Models
{
    using MelvoZa.Dto.Org;
    using MelvoZa.Region;
    using System;

    /// <summary>
    /// 预览权限的扩展对象(OOS)
    /// </summary>
    public class OnlineOOSExtendInfo
    {
        /// <summary>
        /// 权限令牌
        /// </summary>
        public string Token { get; set; }
        /// <summary>
        /// 区域信息
        /// </summary>
        public int RegionId { get; set; }
        public int StorageId { get; set; }
        public int RegionType { get; set; }
        public string RegionUrl { get; set; }
        public int StoragePlatform { get; set; }
        /// <summary>
        /// 操作员账号
        /// </summary>
        public string UserAccount { get; set; }
        /// <summary>
        /// 操作员姓名
        /// </summary>
        public string UserName { get; set; }
        /// <summary>
        /// 操作员Id
        /// </summary>
        public int UserId { get; set; }
        /// <summary>
        /// 文件标识Id
        /// </summary>
        public int FileId { get; set; }
        /// <summary>
        /// 当前版本标识Id
        /// </summary>
        public int CurrentFileVerId { get; set; }
        /// <summary>
        /// 文件状态:
        /// OOSView = 512
        /// </summary>
        public int FileState { get; set; }
        /// <summary>
        /// 是否是历史版本
        /// </summary>
        public bool IsHistoryVer { get; set; }
        /// <summary>
        /// 分享链接的访问码
        /// </summary>
        public string ShareCode { get; set; }
        /// <summary>
        /// 发布链接的访问码
        /// </summary>
        public string PublishCode { get; set; }
        /// <summary>
        /// 是否可以预览
        /// </summary>
        public bool CanPreview { get; set; }
        /// <summary>
        /// 是否可以打印
        /// </summary>
        public bool CanPrint { get; set; }
        /// <summary>
        /// 是否可以编辑
        /// </summary>
        public bool CanEdit { get; set; }
        /// <summary>
        /// 最后的验证时间
        /// </summary>
        public DateTime VerifyTime { get; set; } = DateTime.Now;
    }
}
