using MelvoZa.Website.Models;
using System;
using System.Collections.Generic;

namespace MelvoZa.Website.Model.MobileModels
{
    /// <summary>
    /// 文档信息（含文件夹）列表
    /// </summary>
    public class DocumentInfoListResult
    {
        /// <summary>
        /// A single object that carries both the file and folder lists, not a list itself.
        /// </summary>
        public DocumentModel DocumentList { get; set; }
        public int Code { get; set; }
    }

    /// <summary>
    /// No list here has an initializer, so FilesInfo, FoldersInfo and InfoItems stay null until
    /// set. Check before iterating.
    /// </summary>
    public class DocumentModel
    {
        public bool EnabledOutSend { get; set; }
        /// <summary>
        /// 文件列表
        /// </summary>
        public List<FileModel> FilesInfo { get; set; }
        /// <summary>
        /// 文件夹列表
        /// </summary>
        public List<FolderModel> FoldersInfo { get; set; }
        public List<DocInfoItemModel> InfoItems { get; set; }
        public bool IsArchive { get; set; }
        public bool MustOnline { get; set; }
        public bool SecurityEnable { get; set; }
        public DocListSettingsModel Settings { get; set; }
    }

    /// <summary>
    /// Holds no child list. Nesting comes from ParentFolderId pointing at another folder's
    /// FolderId.
    /// </summary>
    public class FolderModel
    {
        public string FolderNamePath { get; set; }
        /// <summary>
        /// 文件夹ID
        /// </summary>
        public int FolderId { get; set; }
        public int ParentFolderId { get; set; }
        /// <summary>
        /// 文件夹编号
        /// </summary>
        public string FolderCode { get; set; }
        /// <summary>
        /// 表示在同级目录下的排列顺序
        /// </summary>
        public int FolderSortOrder { get; set; }

        /// <summary>
        /// 文件夹名称
        /// </summary>
        public string FolderName { get; set; }
        /// <summary>
        /// 文件夹的全路径:最上级到当前层级的包括文件夹名称的
        /// </summary>
        public string FolderPath { get; set; }

        /// <summary>
        /// 文件夹的大小
        /// </summary>
        public long FolderSize { get; set; }
        /// <summary>
        /// 文件夹最大大小
        /// </summary>
        public long FolderMaxFolderSize { get; set; }
        /// <summary>
        /// 文件夹预警大小
        /// </summary>
        public long FolderAlertSize { get; set; }
        /// <summary>
        /// 文件夹下文件最大大小
        /// </summary>
        public long FolderMaxFileSize { get; set; }
        /// <summary>
        /// 文件夹下禁止的扩展名,多个用逗号隔开
        /// </summary>
        public string FolderForbiddenFileExtensions { get; set; }

        /// <summary>
        /// 文件夹下的直属子文件夹数量
        /// </summary>
        public int FolderChildFoldersCount { get; set; }
        /// <summary>
        /// 文件夹下的直属子文件数量
        /// </summary>
        public int FolderChildFilesCount { get; set; }

        /// <summary>
        /// 安全级别
        /// </summary>
        public int SecurityLevelId { get; set; }

        /// <summary>
        /// 文件夹状态
        /// </summary>
        public int FolderState { get; set; }
        /// <summary>
        /// 文件夹锁定的次数
        /// </summary>
        public int FolderLockCount { get; set; }
        /// <summary>
        /// 文件夹创建时间
        /// </summary>
        public DateTime FolderCreateTime { get; set; }
        /// <summary>
        /// 文件夹创建者ID
        /// </summary>
        public int FolderCreateOperator { get; set; }

        /// <summary>
        /// 文件夹创建者姓名
        /// </summary>
        public string FolderCreateOperatorName { get; set; }

        /// <summary>
        /// 文件夹修改时间
        /// </summary>
        public DateTime FolderModifyTime { get; set; }
        /// <summary>
        /// 文件夹修改者ID
        /// </summary>
        public int FolderModifyOperator { get; set; }
        /// <summary>
        /// 文件夹修改者姓名
        /// </summary>
        public string FolderModifyOperatorName { get; set; }

        /// <summary>
        /// DateTime is not nullable, so when unset this holds DateTime.MinValue and the operator
        /// below holds 0. The other date and operator fields behave the same way.
        /// </summary>
        public DateTime FolderArchiveTime { get; set; }
        public int FolderArchiveOperator { get; set; }

        public int FolderPermData { get; set; }


        /// <summary>
        /// 文件夹具体描述了文件夹所存储的具体内容
        /// </summary>
        public string FolderOtherValue { get; set; }

        /// <summary>
        /// 文件夹删除时间
        /// </summary>
        public DateTime FolderDeletedTime { get; set; }

        /// <summary>
        /// 文件夹删除操作者
        /// </summary>
        public string FolderDeletedBy { get; set; }


        /// <summary>
        /// 文件夹相对路径，与FolderPath（完整路径）对应
        /// </summary>
        public string FolderRelativePath { get; set; }

        public int FolderType { get; set; }


        /// <summary>
        /// 文件夹备注说明
        /// </summary>
        public string FolderRemark { get; set; }
        /// <summary>
        /// Set independently of FolderDeletedTime and FolderDeletedBy. Nothing in this class keeps
        /// the three in step.
        /// </summary>
        public bool IsDeleted { get; set; }


        /// <summary>
        /// Five fixed slots rather than a list. Any may be null, and a sixth path has nowhere to
        /// go.
        /// </summary>
        public string RecentPathOne { get; set; }

        public string RecentPathTwo { get; set; }

        public string RecentPathThree { get; set; }

        public string RecentPathFour { get; set; }

        public string RecentPathFive { get; set; }

        /// <summary>
        /// 是否为收藏
        /// </summary>
        public bool IsFavorite { get; set; }
        /// <summary>
        /// 共享权限
        /// </summary>
        public int SharePermission { get; set; }
        public int DiscussCount { get; set; }

    }
}
