namespace MelvoZa.Website.Core.OnlineEditing.Models
{
    using MelvoZa.Dto.Org;
    using MelvoZa.Region;
    using MelvoZa.FDFS;
    using System;

    /// <summary>
    /// 预览权限的扩展对象
    /// 包含防下载防篡改扩展对象
    /// </summary>
    public class OnlinePermExtendInfo
    {
        /// <summary>
        /// 权限令牌
        /// </summary>
        public string Token { get; set; }
        /// <summary>
        /// 区域信息
        /// </summary>
        public OnlineRegionInfo RegionInfo { get; set; }
        public OnlineUserInfo UserInfo { get; set; }
        /// <summary>
        /// 文件信息
        /// </summary>
        public OnlineFileInfo FileInfo { get; set; }
        /// <summary>
        /// 最后的验证时间
        /// </summary>
        public DateTime VerifyTime { get; set; } = DateTime.Now;
    }

    public class OnlineRegionInfo
    {
        public int RegionId { get; set; }
        /// <summary>
        /// 区域类型
        /// </summary>
        public RegionTypes RegionType { get; set; }
        /// <summary>
        /// 区域的WebApi基地址
        /// </summary>
        public string RegionUrl { get; set; }
        /// <summary>
        /// 存储平台
        /// </summary>
        public StoragePlatform StoragePlatform { get; set; }
        public int StorageId { get; set; }

    }

    public class OnlineUserInfo
    {
        public string Account { get; set; }
        public string Name { get; set; }
        /// <summary>
        /// 操作员Id
        /// </summary>
        public int UserId { get; set; }

    }
}
