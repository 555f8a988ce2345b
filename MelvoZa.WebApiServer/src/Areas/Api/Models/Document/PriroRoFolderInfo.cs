using System;
using System.Collections.Generic;

namespace MelvoZa.WebApiServer.Areas.Api.Models.Document
{
    /// <summary>
    /// EDoc文件夹信息类
    /// </summary>
    public class EDocFolderInfo
    {
        /// <summary>
        /// 文件夹ID
        /// </summary>
        public int FolderId { get; set; }
        /// <summary>
        /// 文件夹所属的存储区ID
        /// </summary>
        public int AreaId { get; set; }
        /// <summary>
        /// 文件夹所属父文件夹ID
        /// </summary>
        public int ParentFolderId { get; set; }
        /// <summary>
        /// 文件夹编码
        /// </summary>
        public string FolderCode { get; set; }
        /// <summary>
        /// 文件夹排序号
        /// </summary>
        public int FolderSortOrder { get; set; }
        /// <summary>
        /// 文件夹名称
        /// </summary>
        public string FolderName { get; set; }
        /// <summary>
        /// 文件夹路径
        /// </summary>
        public string FolderPath { get; set; }
        /// <summary>
        /// 文件夹名称路径
        /// </summary>
        public string FolderNamePath { get; set; }
        /// <summary>
        /// 文件夹大小
        /// </summary>
        public long FolderSize { get; set; }
        /// <summary>
        /// 文件夹配额
        /// </summary>
        public long FolderMaxFolderSize { get; set; }
        /// <summary>
        /// 文件夹预警大小
        /// </summary>
        public long FolderAlertSize { get; set; }
        /// <summary>
        /// 文件夹允许的最大文件大小
        /// </summary>
        public long FolderMaxFileSize { get; set; }
        /// <summary>
        /// 文件夹禁止的文件扩展名
        /// </summary>
        public string FolderForbiddenFileExtensions { get; set; }
        /// <summary>
        /// 子文件夹数量
        /// </summary>
        public int FolderChildFoldersCount { get; set; }
        /// <summary>
        /// 子文件数量
        /// </summary>
        public int FolderChildFilesCount { get; set; }
        /// <summary>
        /// 文件夹密级等级
        /// </summary>
        public int SecurityLevelId { get; set; }
        /// <summary>
        /// 文件夹状态
        /// </summary>
        public int FolderState { get; set; }
        /// <summary>
        /// 文件夹的锁定次数，0表示未锁定，大于0表示锁定，通常情况下，当且仅当锁定次数为0时才允许解锁
        /// 如果文件夹的锁定次数大于1，则部允许文件夹的继承权限
        /// </summary>
        public int FolderLockCount { get; set; }
        /// <summary>
        /// 文件夹创建时间
        /// </summary>
        public DateTime FolderCreateTime { get; set; }
        /// <summary>
        /// 文件夹创建人
        /// </summary>
        public int FolderCreateOperator { get; set; }
        /// <summary>
        /// 文件夹创建人姓名
        /// </summary>
        public string FolderCreateOperatorName { get; set; }
        /// <summary>
        /// 修改时间
        /// </summary>
        public DateTime FolderModifyTime { get; set; }
        /// <summary>
        /// 修改人ID
        /// </summary>
        public int FolderModifyOperator { get; set; }
        /// <summary>
        /// 修改人姓名
        /// </summary>
        public string FolderModifyOperatorName { get; set; }
        /// <summary>
        /// 归档时间
        /// </summary>
        public DateTime FolderArchiveTime { get; set; }
        /// <summary>
        /// 归档人ID
        /// </summary>
        public int FolderArchiveOperator { get; set; }
        /// <summary>
        /// 文件夹最近版本
        /// </summary>
        public int FolderCurVerId { get; set; }
        /// <summary>
        /// 文件夹最新版本
        /// </summary>
        public int FolderNewestVerId { get; set; }
        /// <summary>
        /// 文件夹类型
        /// </summary>
        public int FolderType { get; set; }
        /// <summary>
        /// 文件夹GUID
        /// </summary>
        public string FolderGuid { get; set; }
        /// <summary>
        /// 文件夹所有者ID
        /// </summary>
        public int FolderOwnerId { get; set; }
        /// <summary>
        /// 文件夹是否被删除
        /// </summary>
        public bool IsDeleted { get; set; }
        /// <summary>
        /// 文件夹删除时间
        /// </summary>
        public DateTime FolderDeleteTime { get; set; }
        /// <summary>
        /// 文件夹删除人ID
        /// </summary>
        public int FolderDeleteOperator { get; set; }
        /// <summary>
        /// 是否级联删除
        /// </summary>
        public bool FolderIsCascadeDelete { get; set; }
        /// <summary>
        /// 文件夹相对路径
        /// </summary>
        public string RelativePath { get; set; }
        /// <summary>
        /// 是否是归档文件夹
        /// </summary>
        public bool IsArcFolder { get; set; }
        /// <summary>
        /// 文件夹是否绑定存储区
        /// </summary>
        public bool HasBoundStorageArea { get; set; }

        /// <summary>
        /// 子项
        /// </summary>
        public List<EDocFolderInfo> Children { get; set; }
    }
}
