using System;

namespace MelvoZa.Website.Core.Model.VDriveModels.Document
{
    /// <summary>
    /// Shared shape for files and folders. DocType tells them apart, so folder-only and file-only
    /// fields are meaningful only for the matching type.
    /// </summary>
    public class DocumentInfo
    {
        /// <summary>
        ///     文档类型(1 表示文件，2 表示文件夹)
        /// </summary>
        public int DocType { get; set; }

        /// <summary>
        ///     编号
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        ///     名称
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        ///     编码
        /// </summary>
        public string Code { get; set; }

        /// <summary>
        ///     路径
        /// </summary>
        public string Path { get; set; }

        /// <summary>
        ///     名称路径
        /// </summary>
        public string NamePath { get; set; }

        /// <summary>
        ///     父节点ID
        /// </summary>
        public int ParentFolderId { get; set; }

        /// <summary>
        ///     创建时间
        /// </summary>
        public DateTime? CreateTime { get; set; }

        /// <summary>
        ///     最新编辑时间
        /// </summary>
        public DateTime? ModifyTime { get; set; }

        /// <summary>
        ///     创建者
        /// </summary>
        public int CreatorId { get; set; }

        /// <summary>
        ///     最新编辑人
        /// </summary>
        public int EditorId { get; set; }

        public string CreatorName { get; set; }

        public string EditorName { get; set; }

        /// <summary>
        ///     文档大小
        /// </summary>
        public long Size { get; set; }

        /// <summary>
        ///     备注信息
        /// </summary>
        public string Remark { get; set; }

        /// <summary>
        ///     文档状态
        /// </summary>
        public int State { get; set; }

        /// <summary>
        ///     收藏夹ID
        /// </summary>
        public int FavoriteId { get; set; }

        /// <summary>
        ///     收藏类型
        /// </summary>
        public int FavoriteType { get; set; }

        /// <summary>
        ///     是否是收藏夹文档
        /// </summary>
        public bool IsFavorite { get; set; }

        /// <summary>
        ///     当前用户权限
        /// </summary>
        public int CurrentUserPermission { get; set; }

        /// <summary>
        ///     用户权限
        /// </summary>
        public int Permission { get; set; }

        /// <summary>
        ///     子文件夹数量
        /// </summary>
        public int ChildFolderCount { get; set; }

        /// <summary>
        ///     子文件数量
        /// </summary>
        public int ChildFileCount { get; set; }

        /// <summary>
        ///     文件夹最大大小
        /// </summary>
        public long MaxFolderSize { get; set; }

        /// <summary>
        ///     文件夹类型
        /// </summary>
        public int FolderType { get; set; }

        /// <summary>
        ///     是否删除
        /// </summary>
        public bool IsDeleted { get; set; }

        /// <summary>
        ///     上传方式
        /// </summary>
        public int UploadType { get; set; }

        /// <summary>
        ///     当前版本大小
        /// </summary>
        public long CurSize { get; set; }

        /// <summary>
        ///     当前版本ID
        /// </summary>
        public int CurVerId { get; set; }

        /// <summary>
        ///     当前版本号
        /// </summary>
        public string CurVerNumStr { get; set; }

        /// <summary>
        ///     文件类型
        /// </summary>
        public int FileType { get; set; }

        /// <summary>
        ///     当前执行人
        /// </summary>
        public int CurrentOperatorId { get; set; }

        /// <summary>
        ///     当前执行人
        /// </summary>
        public string CurrentOperator { get; set; }

        /// <summary>
        ///     最新版本ID
        /// </summary>
        public int LastVerId { get; set; }

        /// <summary>
        ///     最新版本号
        /// </summary>
        public string LastVerNumStr { get; set; }

        /// <summary>
        ///     秘密等级
        /// </summary>
        public int SecurityLevelId { get; set; }

        /// <summary>
        ///     秘密等级名称
        /// </summary>
        public string SecurityLevelName { get; set; }

        /// <summary>
        ///     文件生效日期
        /// </summary>
        public DateTime? FileEffectiveTime { get; set; }

        /// <summary>
        ///     文件失效日期
        /// </summary>
        public DateTime? FileExpirationTime { get; set; }

        /// <summary>
        ///     OFD水印引擎是否开启
        /// </summary>
        public bool FileCipherText { get; set; }

        /// <summary>
        ///     转换状态
        /// </summary>
        public int IsoState { get; set; }

        /// <summary>
        ///     父文件夹名称，一般无用
        /// </summary>
        public string ParentFolderName { get; set; }

        /// <summary>
        ///     加密大小
        /// </summary>
        public long EncryptFileSize { get; set; }

        /// <summary>
        ///     归档时间
        /// </summary>
        public DateTime? ArchiveTime { get; set; }
    }
}
