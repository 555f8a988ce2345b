using System;

namespace MelvoZa.Document
{
    /// <summary>
    /// A folder of the document store.
    /// </summary>
    public partial class IEDoc2Folder
    {
        public int FolderId { get; set; }

        /// <summary>
        /// The user whose personal folder it is.
        /// </summary>
        public int FolderOwnerId { get; set; }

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

        public DateTime FolderCreateTime { get; set; }

        public int FolderCreateOperator { get; set; }

        public string FolderCreateOperatorName { get; set; }

        public DateTime FolderModifyTime { get; set; }

        public int SecurityLevelId { get; set; }

        public int FolderChildFoldersCount { get; set; }

        public int FolderChildFilesCount { get; set; }

        /// <summary>
        /// The order among its siblings, the locks on it and its archiving: kept by no folder record yet, so 0 and MinValue.
        /// </summary>
        public int FolderSortOrder { get; set; }

        public int FolderLockCount { get; set; }

        public DateTime FolderArchiveTime { get; set; }

        public int FolderArchiveOperator { get; set; }

        public bool IsDeleted { get; set; }

        public string FolderRemark { get; set; }

        public int FolderModifyOperator { get; set; }

        public string FolderModifyOperatorName { get; set; }

        public int FolderExtensionVerifyType { get; set; }

        public DateTime? FolderDeleteTime { get; set; }

        public string FolderDeleteOperatorName { get; set; }

        /// <summary>
        /// When the folder went into the recycle bin (FolderDeleteTime; MinValue when it is not there).
        /// </summary>
        public DateTime FolderPurgeTime
        {
            get { return FolderDeleteTime ?? DateTime.MinValue; }
        }

        public string FolderPurgeOperatorName
        {
            get { return FolderDeleteOperatorName; }
        }
    }
}
