namespace MelvoZa.Website.Core.Model.MobileModels
{
    /// <summary>
    /// One flag for each action the mobile app may offer; every flag stays false unless it is set.
    /// </summary>
    public class PermissionModel
    {
        /// <summary>
        /// 新建文件
        /// </summary>
        public bool PermUploadFile { get; set; }
        /// <summary>
        /// 共享权限
        /// </summary>
        public bool PermShare { get; set; }
        /// <summary>
        /// 下载权限
        /// </summary>
        public bool PermDownload { get; set; }
        /// <summary>
        /// 修改权限
        /// </summary>
        public bool PermUpdate { get; set; }
        /// <summary>
        /// 评论权限
        /// </summary>
        public bool PermDelComment { get; set; }
        /// <summary>
        /// 删除权限
        /// </summary>
        public bool PermDelete { get; set; }
        /// <summary>
        /// 创建文件夹
        /// </summary>
        public bool CreateFolder { get; set; }
    }
}
