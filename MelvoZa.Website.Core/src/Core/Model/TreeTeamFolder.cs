/*
 * Wraps an existing TreeEdoc2Folder as a team folder node. The constructor copies the listed base
 * properties from the given folder one by one. TeamId is the only member this subclass adds, and
 * the constructor does not set it, so callers assign it afterwards or it stays 0. Values are
 * assigned directly, so any reference-typed member ends up shared with the source folder rather
 * than duplicated.
 */
using MelvoZa.Document;

namespace MelvoZa.Website.Core.Model
{
    /// <summary>
    ///     团队文件夹的树模型
    /// </summary>
    public class TreeTeamFolder : TreeEdoc2Folder
    {
        /// <summary>
        ///     构造
        /// </summary>
        /// <param name="folder"></param>
        public TreeTeamFolder(TreeEdoc2Folder folder)
        {
            // folder must not be null, or this first read throws NullReferenceException.
            AreaId = folder.AreaId;
            Children = folder.Children;
            FolderAlertSize = folder.FolderAlertSize;
            FolderArchiveOperator = folder.FolderArchiveOperator;
            FolderArchiveTime = folder.FolderArchiveTime;
            FolderChildFilesCount = folder.FolderChildFilesCount;
            FolderChildFoldersCount = folder.FolderChildFoldersCount;
            FolderCode = folder.FolderCode;
            FolderCreateOperator = folder.FolderCreateOperator;
            FolderCreateTime = folder.FolderCreateTime;
            FolderCreateType = folder.FolderCreateType;
            FolderCurVerId = folder.FolderCurVerId;
            FolderDefaultViewId = folder.FolderDefaultViewId;
            FolderDeleteOperator = folder.FolderDeleteOperator;
            FolderDeleteTime = folder.FolderDeleteTime;
            FolderForbiddenFileExtensions = folder.FolderForbiddenFileExtensions;
            FolderGuid = folder.FolderGuid;
            FolderId = folder.FolderId;
            FolderIsCascadeDelete = folder.FolderIsCascadeDelete;
            FolderLockCount = folder.FolderLockCount;
            FolderMaxFileSize = folder.FolderMaxFileSize;
            FolderMaxFolderSize = folder.FolderMaxFolderSize;
            FolderModifyOperator = folder.FolderModifyOperator;
            FolderModifyTime = folder.FolderModifyTime;
            FolderName = folder.FolderName;
            FolderNewestVerId = folder.FolderNewestVerId;
            FolderOfflinePermission = folder.FolderOfflinePermission;
            FolderOwnerId = folder.FolderOwnerId;
            FolderPath = folder.FolderPath;
            FolderPermStrategy = folder.FolderPermStrategy;
            FolderPurge = folder.FolderPurge;
            FolderPurgeOperator = folder.FolderPurgeOperator;
            FolderPurgeTime = folder.FolderPurgeTime;
            FolderSize = folder.FolderSize;
            FolderSortOrder = folder.FolderSortOrder;
            FolderState = folder.FolderState;
            FolderType = folder.FolderType;
            FolderVerStrategy = folder.FolderVerStrategy;
            InstanceId = folder.InstanceId;
            IsDeleted = folder.IsDeleted;
            ParentFolderId = folder.ParentFolderId;
            SecurityLevelId = folder.SecurityLevelId;
            // Any base property without a line in this list keeps its default value instead of the
            // source folder's.
            TeamIcon = folder.TeamIcon;
        }

        /// <summary>
        ///     团队的ID
        /// </summary>
        public int TeamId { get; set; }
    }
}
