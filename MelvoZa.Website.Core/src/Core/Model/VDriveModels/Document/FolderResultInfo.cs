/*
 * Flat folder result extending ResultInfo with the folder's identity, location, size limits, child
 * counts, state, timestamps, operators, delete details and permission data.
 */
using System;

namespace MelvoZa.Website.Core.Model.VDriveModels.Document
{
    public class FolderResultInfo: ResultInfo
    {
        public int FolderId { get; set; }
        public int AreaId { get; set; }
        public int ParentFolderId { get; set; }
        public string FolderCode { get; set; }
        public int FolderSortOrder { get; set; }
        public string FolderName { get; set; }
        public string FolderPath { get; set; }
        public string FolderNamePath { get; set; }
        /// <summary>
        /// FolderSize and the three limits below are long, so totals beyond int range still fit.
        /// </summary>
        public long FolderSize { get; set; }
        public long FolderMaxFolderSize { get; set; }
        public long FolderAlertSize { get; set; }
        public long FolderMaxFileSize { get; set; }
        public string FolderForbiddenFileExtensions { get; set; }
        public int FolderChildFoldersCount { get; set; }
        public int FolderChildFilesCount { get; set; }
        public int SecurityLevelId { get; set; }
        public int FolderState { get; set; }
        public int FolderLockCount { get; set; }
        /// <summary>
        /// Each time field is a non-nullable DateTime, so a time the producer never sets reads as
        /// DateTime.MinValue rather than null.
        /// </summary>
        public DateTime FolderCreateTime { get; set; }
        public int FolderCreateOperator { get; set; }

        public DateTime FolderModifyTime { get; set; }
        public int FolderModifyOperator { get; set; }
        public DateTime FolderArchiveTime { get; set; }
        public int FolderArchiveOperator { get; set; }
        public int FolderCurVerId { get; set; }
        public int FolderNewestVerId { get; set; }
        public int FolderType { get; set; }
        public string FolderGuid { get; set; }
        public int FolderOwnerId { get; set; }
        public bool IsDeleted { get; set; }
        public DateTime FolderDeleteTime { get; set; }
        public int FolderDeleteOperator { get; set; }
        public string FolderDeleteOperatorName { get; set; }
        public bool FolderIsCascadeDelete { get; set; }
        public string RelativePath { get; set; }
        public bool IsArcFolder { get; set; }
        public bool HasBoundStorageArea { get; set; }
        /// <summary>
        /// Folder permissions travel as a single int value here.
        /// </summary>
        public int FolderPermData { get; set; }
        public string FolderRelativePath { get; set; }
        public int FavoriteId { get; set; }

        /// <summary>
        /// The creator and modifier names pair with FolderCreateOperator and FolderModifyOperator
        /// above; each is set on its own, and nothing here keeps an id and its name in step.
        /// </summary>
        public string FolderCreateOperatorName { get; set; }

        public string FolderModifyOperatorName { get; set; }
    }
}
