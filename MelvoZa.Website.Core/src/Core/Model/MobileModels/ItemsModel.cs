using System;
namespace MelvoZa.Website.Core.Model.MobileModels
{
    /// <summary>
    /// Favorite entry in the mobile app, with most of ItemModel's item fields plus FavId. It does
    /// not inherit from ItemModel and lacks its Can flags, thumbnail, comment and favour counts and
    /// region. Code that turns one into the other carries over only the fields both share.
    /// </summary>
    public class ItemsModel
    {
        /// <summary>
        /// Id of the favorite record itself, apart from Id, which names the folder or file.
        /// </summary>
        public int FavId { get; set; }
        /// <summary>
        /// 集合中元素的ID
        /// </summary>
        public int Id { get; set; }
        /// <summary>
        /// 集合中元素的类型 0 FOLDER，1 FILE
        /// </summary>
        public int Type { get; set; }
        /// <summary>
        /// 集合中元素的名称
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// 创建时间
        /// </summary>
        public DateTime CreateTime { get; set; }
        /// <summary>
        /// 创建时间间隔
        /// </summary>
        public string CreateInterval { get; set; }
        /// <summary>
        /// 创建人ID
        /// </summary>
        public int CreateOperator { get; set; }
        /// <summary>
        /// 创建人Name
        /// </summary>
        public string CreateOperatorName { get; set; }
        /// <summary>
        /// 图标路径
        /// </summary>
        public string IconPath { get; set; }
        /// <summary>
        /// 文档当前版本大小
        /// </summary>
        public long CurSize { get; set; }
        /// <summary>
        /// 文档当前版本大小
        /// </summary>
        public string CurSizeStr { get; set; }
        /// <summary>
        /// 父文件夹ID
        /// </summary>
        public int ParentFolderId { get; set; }
        /// <summary>
        /// 当前版本号
        /// </summary>
        public string CurVerNumStr { get; set; }
        /// <summary>
        /// 文件当前版本CODE
        /// </summary>
        public string CurCode { get; set; }
        /// <summary>
        /// 文件预览次数
        /// </summary>
        public int PreviewCount { get; set; }
        /// <summary>
        /// 文件下载次数
        /// </summary>
        public int DownloadCount { get; set; }
        /// <summary>
        /// 文件最新版本号
        /// </summary>
        public string LastVerNumStr { get; set; }
        /// <summary>
        /// 最新版本CODE
        /// </summary>
        public string FileLastCode { get; set; }
        /// <summary>
        /// 后缀
        /// </summary>
        public string ExtName { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        public string Remark { get; set; }
        /// <summary>
        /// 路径
        /// </summary>
        public string Path { get; set; }
        /// <summary>
        /// 绝对路径
        /// </summary>
        public string NamePath { get; set; }
        /// <summary>
        /// 密集等级
        /// </summary>
        public int SecurityLevelId { get; set; }
        /// <summary>
        /// 状态
        /// </summary>
        public int State { get; set; }
        /// <summary>
        /// 最后修改时间
        /// </summary>
        public DateTime ModifyTime { get; set; }
        /// <summary>
        /// 最后修改时间间隔
        /// </summary>
        public string ModifyInterval { get; set; }
        /// <summary>
        /// 最后修改人ID
        /// </summary>
        public int ModifyOperator { get; set; }
        /// <summary>
        /// 最后修改人
        /// </summary>
        public string ModifyOperatorName { get; set; }
        /// <summary>
        /// 文件夹中子文件夹数
        /// </summary>
        public int ChildFolderCount { get; set; }
        /// <summary>
        /// 文件夹中子文件数
        /// </summary>
        public int ChildFileCount { get; set; }
        /// <summary>
        /// An int cannot be null, so this reads 0 unless it is filled in.
        /// </summary>
        public int ShortcutToId { get; set; }

        /// <summary>
        /// 判断审批权限
        /// </summary>
        public int Permission { get; set; }
        /// <summary>
        /// Both flags default to false when not set.
        /// </summary>
        public bool IsFavour { get; set; }
        public bool IsDeleted { get; set; }
    }
}
