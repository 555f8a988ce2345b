using System;
using System.ComponentModel.DataAnnotations;

namespace MelvoZa.Data.DataEntities
{
    /// <summary>
    /// A folder of the document store; FolderPath is the chain of folder ids from the top folder, joined by '\'.
    /// </summary>
    public class DmsFolderDataEntity
    {
        [Key]
        public int FolderId { get; set; }

        public int FolderType { get; set; }

        public string FolderName { get; set; }

        public string FolderPath { get; set; }

        public string FolderCode { get; set; }

        public int FolderState { get; set; }

        public int ParentFolderId { get; set; }

        public long FolderSize { get; set; }

        public long FolderAlertSize { get; set; }

        public long FolderMaxFolderSize { get; set; }

        public long FolderMaxFileSize { get; set; }

        public string FolderForbiddenFileExtensions { get; set; }

        public int FolderExtensionVerifyType { get; set; }

        public string FolderRemark { get; set; }

        public DateTime FolderCreateTime { get; set; }

        public int FolderCreateOperator { get; set; }

        public string FolderCreateOperatorName { get; set; }

        public DateTime FolderModifyTime { get; set; }

        public int FolderModifyOperator { get; set; }

        public string FolderModifyOperatorName { get; set; }

        public int SecurityLevelId { get; set; }

        public int FolderChildFoldersCount { get; set; }

        public int FolderChildFilesCount { get; set; }

        public bool IsDeleted { get; set; }

        public DateTime? FolderDeleteTime { get; set; }

        public int? FolderDeleteOperator { get; set; }

        public string FolderDeleteOperatorName { get; set; }

        /// <summary>
        /// 1: the folder is kept offline (under its offline permissions), 2 (or none): it is not.
        /// </summary>
        public int? FolderOfflineState { get; set; }
    }
}
