using System.Collections.Generic;
using MelvoZa.Region;


namespace MelvoZa.Website.Core.Model.VDriveModels.Document
{
    /// <summary>
    /// Startup settings for the virtual drive client: menu entries, top folders, storage space,
    /// transfer limits, regions and feature switches. Sizes and limits are long so large totals
    /// fit.
    /// </summary>
    public class VDLoadInfo : ResultInfo
    {
        /// <summary>
        /// 导航菜单显示
        /// </summary>
        public List<Navigation> Navigation { get; set; }
        /// <summary>
        /// Null unless filled in, so code reading the names must allow for that.
        /// </summary>
        public ProdMesInfo ProdMesInfo { get; set; }
        /// <summary>
        /// 所有顶级文件夹
        /// </summary>
        public List<TopFolder> TopFolders { get; set; }
        /// <summary>
        /// 可用存储空间
        /// </summary>
        public long AvailableFreeSpace { get; set; }
        /// <summary>
        /// 总存储空间
        /// </summary>
        public long TotalFreeSpace { get; set; }
        /// <summary>
        /// 限制策略
        /// </summary>
        public string ProcessStrategy { get; set; }
        /// <summary>
        /// 用户级下载限制
        /// </summary>
        public long DownloadLimit { get; set; }
        /// <summary>
        /// 角色级上传限制
        /// </summary>
        public long UploadLimit { get; set; }
        /// <summary>
        /// 区域
        /// </summary>
        public List<IEDoc2Region> RegionInfos { get; set; }
        /// <summary>
        /// 全文检索开启状态 true开启
        /// </summary>
        public bool IsOpen { get; set; }
        /// <summary>
        /// 文档自动锁定，0不显示、1邮箱发送下载密码、2短信发送。、3手机短信发送
        /// </summary>
        public int AutomaticLock { get; set; }
        /// <summary>
        /// 是否开启实时同步，true开启
        /// </summary>
        public bool IsSynChro { get; set; }
    }
}
