using System;

namespace MelvoZa.Website.Core.Model.VDriveModels.Document
{
    /// <summary>
    /// 文件夹信息数据类
    /// </summary>
    [Serializable]
    public class FolderInfo
    {
        /// <summary>
        /// 文件夹编号
        /// </summary>
        public Int32 FolderId { get; set; }

        /// <summary>
        /// 文件夹所属区域
        /// </summary>
        public Int32 AreaId { get; set; }

        /// <summary>
        /// 父文件夹编号
        /// </summary>
        public Int32 ParentFolderId { get; set; }

        /// <summary>
        /// 文件夹编码
        /// </summary>
        public String FolderCode { get; set; }

        /// <summary>
        /// 文件夹排序码
        /// </summary>
        public Int32 FolderSortOrder { get; set; }

        /// <summary>
        /// 文件夹名
        /// </summary>
        public String FolderName { get; set; }

        /// <summary>
        /// 文件夹路径
        /// </summary>
        public String FolderPath { get; set; }

        /// <summary>
        /// 文件夹名路径
        /// 如"MelvoZa\系统管理\任务单" 表示该文件夹和它的所有上级文件夹的名字出现
        /// </summary>
        public String FolderNamePath { get; set; }

        /// <summary>
        /// 文件夹大小
        /// </summary>
        public Int64 FolderSize { get; set; }

        /// <summary>
        /// 文件夹最大存放容积
        /// </summary>
        public Int64 FolderMaxFolderSize { get; set; }

        /// <summary>
        /// 文件夹存储报警阀值
        /// </summary>
        public Int64 FolderAlertSize { get; set; }

        /// <summary>
        /// 文件夹中单个文件的大小限制
        /// </summary>
        public Int64 FolderMaxFileSize { get; set; }

        /// <summary>
        /// 文件夹禁止保存的文件扩展名
        /// </summary>
        public String FolderForbiddenFileExtensions { get; set; }

        /// <summary>
        /// 直接隶属于文件夹中的文件夹总数
        /// </summary>
        public Int32 FolderChildFoldersCount { get; set; }

        /// <summary>
        /// 直接隶属于文件夹中的文件总数
        /// </summary>
        public Int32 FolderChildFilesCount { get; set; }

        /// <summary>
        /// 文件夹的安全性级别
        /// </summary>
        public Int32 SecurityLevelId { get; set; }

        /// <summary>
        /// 文件夹状态
        /// </summary>
        public Int32 FolderState { get; set; }

        /// <summary>
        /// 文件夹被锁定的次数
        /// </summary>
        public Int32 FolderLockCount { get; set; }

        /// <summary>
        /// 文件夹创建时间
        /// </summary>
        public DateTime FolderCreateTime { get; set; }

        /// <summary>
        /// 文件夹创建人
        /// </summary>
        public Int32 FolderCreateOperator { get; set; }

        /// <summary>
        /// 文件夹创建人姓名
        /// </summary>
        public String FolderCreateOperatorName { get; set; }

        /// <summary>
        /// 文件夹更改时间
        /// </summary>
        public DateTime FolderModifyTime { get; set; }

        /// <summary>
        /// 文件夹修改人
        /// </summary>
        public Int32 FolderModifyOperator { get; set; }

        /// <summary>
        /// 文件夹修改人姓名
        /// </summary>
        public String FolderModifyOperatorName { get; set; }

        /// <summary>
        /// 文件夹归档时间
        /// </summary>
        public DateTime FolderArchiveTime { get; set; }

        /// <summary>
        /// 文件夹归档操作人
        /// </summary>
        public Int32 FolderArchiveOperator { get; set; }

        /// <summary>
        /// 当前命令集编号
        /// </summary>
        public Int32 FolderCurVerId { get; set; }

        /// <summary>
        /// 当前命令集编号
        /// </summary>
        public Int32 FolderNewestVerId { get; set; }

        /// <summary>
        /// 文件夹类型
        /// </summary>
        public Int32 FolderType { get; set; }

        /// <summary>
        /// 文件夹GUID
        /// </summary>
        public String FolderGuid { get; set; }
        
        /// <summary>
        /// 文件夹拥有人 对应T_User文件的UserId
        /// </summary>
        public Int32 FolderOwnerId { get; set; }

        /// <summary>
        /// 是否已经被删除。true表示已经被删除，false表示没有被删除
        /// </summary>
        public Boolean IsDeleted { get; set; }

        /// <summary>
        /// 被删除的时间
        /// </summary>
        public DateTime FolderDeleteTime { get; set; }
        
        /// <summary>
        /// 删除人
        /// </summary>
        public Int32 FolderDeleteOperator { get; set; }

        /// <summary>
        /// 删除人姓名
        /// </summary>
        public String FolderDeleteOperatorName { get; set; }

        /// <summary>
        /// 文件夹是否被级联删除，即其是否因为它的上级文件夹被删而被删除
        /// </summary>
        public Boolean FolderIsCascadeDelete { get; set; }

        /// <summary>
        /// 文件夹相对路径 在types下 T_Folder文件保存了，查询详情时赋值
        /// </summary>
        public String RelativePath { get; set; }
        /// <summary>
        /// 是不是归档区
        /// 用于兼容客户端 勾选了是不是归档区 会在创建 修改下面创建了文件夹 不等于该级权限的人也会显示
        /// </summary>
        public bool IsArcFolder { get; set; }

        /// <summary>
        /// Starts false, so a folder that is built here and never assigned from stored data reports
        /// no bound storage area. Nothing in this class sets it; any true value must come from
        /// whatever code fills or deserializes the object. It is a plain bool, so a missing value
        /// cannot be told apart from an explicit false.
        /// </summary>
        public bool HasBoundStorageArea { get; set; } = false;

        /// <summary>
        /// Starts at zero, so a folder whose permissions were never loaded carries zero rather than
        /// an unknown marker. Code reading this value cannot tell "no permissions granted" from
        /// "not filled in", because both are zero. The meaning of each bit or value is not defined
        /// in this class, so check with the code that reads it before adding new values.
        /// </summary>
        public Int32 FolderPermData { get; set; } = 0;
    }
}
