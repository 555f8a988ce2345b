using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using MelvoZa.Common;
using MelvoZa.Data.DataEntities;
using MelvoZa.Document;
using MelvoZa.FDFS;

namespace MelvoZa.Services
{
    /// <summary>
    /// The calls of the virtual-drive client: the checks before a delete, copy or move, folders by their path of
    /// names, the files and folders below a folder changed in a time span (for the drive's sync), and the forms of
    /// the list calls the client uses.
    /// </summary>
    public partial class DocumentManagement
    {
        /// <summary>
        /// Whether DeleteAsync would take the folders: each exists and is no top folder.
        /// </summary>
        public int DeleteCheck(string token, int[] folderIds, int[] fileIds, bool toRecycleBin)
        {
            int result = CheckToken(token);
            if (result == (int)EDocErrorCode.Success && (folderIds ?? new int[0]).Any(id => GetFolderEntity(id) == null || TopFolderIds.Contains(id)))
            {
                return (int)EDocErrorCode.Unsuccessful;
            }
            return result;
        }

        /// <summary>
        /// Whether CopyAsync would copy the folders and files into the target folder, refused as it refuses.
        /// </summary>
        public int CopyCheck(string token, int[] folderIds, int[] fileIds, int targetFolderId, bool copyMetadata, bool copyPermission, bool copyCustomEvents)
        {
            return CheckTargetOf(token, folderIds, fileIds, targetFolderId, true);
        }

        /// <summary>
        /// Whether MoveAsync would move the folders and files into the target folder, refused as it refuses.
        /// </summary>
        public int MoveCheck(string token, int[] folderIds, int[] fileIds, int targetFolderId, bool ignorePermission)
        {
            return CheckTargetOf(token, folderIds, fileIds, targetFolderId, false);
        }

        private int CheckTargetOf(string token, int[] folderIds, int[] fileIds, int targetFolderId, bool copying)
        {
            int result = CheckToken(token);
            if (result != (int)EDocErrorCode.Success)
            {
                return result;
            }
            DmsFolderDataEntity target = GetFolderEntity(targetFolderId);
            result = CheckTarget(target, (folderIds ?? new int[0]).Select(GetFolderEntity).ToList(), copying);
            List<DmsFileDataEntity> files = (fileIds ?? new int[0]).Select(GetFileEntity).ToList();
            return result == (int)EDocErrorCode.Success ? CheckFileTarget(files.Where(f => f == null || f.ParentFolderId != target.FolderId).ToList(), target) : result;
        }

        /// <summary>
        /// The folder at a path of folder names from a top folder ("Company\A\B" or "Company/A/B").
        /// </summary>
        public int GetFolderByNamePath(string token, string namePath, out int folderId)
        {
            folderId = 0;
            int result = CheckToken(token);
            if (result != (int)EDocErrorCode.Success)
            {
                return result;
            }
            DmsFolderDataEntity folder = null;
            foreach (string name in namePath.Split(new[] { '\\', '/' }, StringSplitOptions.RemoveEmptyEntries))
            {
                folder = folder == null
                    ? TopFolderIds.Select(GetFolderEntity).FirstOrDefault(f => f != null && f.FolderName == name)
                    : SiblingNamed(folder.FolderId, name, 0);
                if (folder == null)
                {
                    return (int)EDocErrorCode.Unsuccessful;
                }
            }
            folderId = folder == null ? 0 : folder.FolderId;
            return folder == null ? (int)EDocErrorCode.Unsuccessful : result;
        }

        /// <summary>
        /// The full path on this server of the data of the file's current version; empty when no storage holds it.
        /// </summary>
        public string GetActualFilePath(int fileId)
        {
            DmsFileDataEntity file = GetFileEntity(fileId);
            if (file == null)
            {
                return string.Empty;
            }
            _instance.FDFSManagement.GetFileStorageInfo(file.FileCurVerId, out IList<EDoc2FileStorageInfo> storages);
            EDoc2FileStorageInfo stored = storages.FirstOrDefault();
            return stored == null ? string.Empty : Path.Combine(_instance.DataProviderManager.RegionStorageDataProvider.SelectByPrimaryKeys(stored.StorageId).StoragePath, stored.StoragePath);
        }

        /// <summary>
        /// The files, by their ids, that the user may read about, by name.
        /// </summary>
        public int GetFilesByIds(string token, List<int> fileIds, out List<IEDoc2File> files)
        {
            return GetFilesByIds(token, fileIds.ConvertAll(id => id.ToString()), false, null, true, out files);
        }

        /// <summary>
        /// The folders directly in the folder, each as the folder views show it.
        /// </summary>
        public int GetChildFolderList(string token, int folderId, out List<EDoc2FolderInfo> folderList)
        {
            folderList = new List<EDoc2FolderInfo>();
            int result = CheckToken(token);
            if (result == (int)EDocErrorCode.Success)
            {
                foreach (DmsFolderDataEntity child in GetChildFolderEntities(folderId))
                {
                    GetFolderById(token, child.FolderId, out EDoc2FolderInfo info);
                    folderList.Add(info);
                }
            }
            return result;
        }

        /// <summary>
        /// The files and folders below the folder (at any depth) that the user may list and that changed (were
        /// created, changed or deleted) after the time: one page of them, oldest change first. diffTime is the time
        /// of the latest change (the time given when nothing changed), from which the next sync starts.
        /// </summary>
        public int GetFileDifferenceByTime_ForVdrive(string token, int folderId, DateTime startTime, int pageIndex, int pageSize, out int count, out int folderChildFilesCount, out int folderChildFoldersCount, out DateTime diffTime, out IList<object> changeFiles, out IList<object> changeFolders)
        {
            return GetFileDifferenceByFolderId_ForVdrive(token, folderId, startTime, DateTime.MaxValue, pageIndex, pageSize, out count, out folderChildFilesCount, out folderChildFoldersCount, out diffTime, out DateTime endDiffTime, out changeFiles, out changeFolders);
        }

        /// <summary>
        /// As GetFileDifferenceByTime_ForVdrive, for the changes after startTime up to endTime (endDiffTime).
        /// </summary>
        public int GetFileDifferenceByFolderId_ForVdrive(string token, int folderId, DateTime startTime, DateTime endTime, int pageIndex, int pageSize, out int count, out int folderChildFilesCount, out int folderChildFoldersCount, out DateTime diffTime, out DateTime endDiffTime, out IList<object> changeFiles, out IList<object> changeFolders)
        {
            count = folderChildFilesCount = folderChildFoldersCount = 0;
            endDiffTime = endTime;
            changeFiles = new List<object>();
            changeFolders = new List<object>();
            int result = ChangesBelow(token, folderId, startTime, endTime, true, out List<KeyValuePair<DateTime, object>> changes, out diffTime);
            if (result != (int)EDocErrorCode.Success)
            {
                return result;
            }
            folderChildFoldersCount = GetChildFolderEntities(folderId).Count;
            folderChildFilesCount = ChildFileEntities(folderId).Count();
            count = changes.Count;
            foreach (object changed in Page(changes, pageIndex, pageSize).Select(c => c.Value))
            {
                if (changed is DmsFolderDataEntity folder)
                {
                    changeFolders.Add(ToFolderDict(folder));
                }
                else
                {
                    var file = (DmsFileDataEntity)changed;
                    Dictionary<string, object> dict = ToFileDict(file);
                    dict["isDeleted"] = file.IsDeleted;
                    changeFiles.Add(dict);
                }
            }
            return result;
        }

        /// <summary>
        /// The records of the files below the folder changed after the time, as GetFileDifferenceByTime_ForVdrive
        /// finds them (the folders left out).
        /// </summary>
        public int GetFileDifferenceByTime_ForVdrive(string token, int folderId, DateTime startTime, int pageIndex, int pageSize, out int fileCount, out DateTime diffTime, out IList<DmsFileDataEntity> files)
        {
            int result = ChangesBelow(token, folderId, startTime, DateTime.MaxValue, false, out List<KeyValuePair<DateTime, object>> changes, out diffTime);
            fileCount = changes.Count;
            files = Page(changes, pageIndex, pageSize).Select(c => (DmsFileDataEntity)c.Value).ToList();
            return result;
        }

        /// <summary>
        /// The folders (withFolders) and files below the folder that the user may list, changed after startTime up to
        /// endTime (a deleted one at its deletion), oldest change first; diffTime is the latest change's time.
        /// </summary>
        private int ChangesBelow(string token, int folderId, DateTime startTime, DateTime endTime, bool withFolders, out List<KeyValuePair<DateTime, object>> changes, out DateTime diffTime)
        {
            changes = new List<KeyValuePair<DateTime, object>>();
            diffTime = startTime;
            UserInfoOf(token, out int userId, out int result);
            DmsFolderDataEntity folder = GetFolderEntity(folderId);
            if (result != (int)EDocErrorCode.Success || folder == null)
            {
                return result != (int)EDocErrorCode.Success ? result : (int)EDocErrorCode.InvalidTargetFolder;
            }
            string below = folder.FolderPath + PathSeparator;
            if (withFolders)
            {
                foreach (DmsFolderDataEntity changed in _instance.DataProviderManager.DmsFolderDataProvider.Query(f => f.FolderPath.Length > below.Length).Where(f => f.FolderPath.StartsWith(below)))
                {
                    DateTime time = changed.IsDeleted && changed.FolderDeleteTime.HasValue ? changed.FolderDeleteTime.Value : changed.FolderModifyTime;
                    if (time > startTime && time <= endTime && CanList(userId, changed))
                    {
                        changes.Add(new KeyValuePair<DateTime, object>(time, changed));
                    }
                }
            }
            foreach (DmsFileDataEntity changed in _instance.DataProviderManager.DmsFileDataProvider.Query(f => f.FileState != (int)EDoc2FileStatus.Uploading).Where(f => f.FilePath == folder.FolderPath || f.FilePath.StartsWith(below)))
            {
                DateTime time = changed.IsDeleted && changed.FileDeleteTime.HasValue ? changed.FileDeleteTime.Value : changed.FileModifyTime;
                if (time > startTime && time <= endTime && (_instance.PermModule.DocPermCalculator.CalculateFilePerm(ToFile(changed), userId) & ListPermission) != 0)
                {
                    changes.Add(new KeyValuePair<DateTime, object>(time, changed));
                }
            }
            changes = changes.OrderBy(c => c.Key).ToList();
            if (changes.Count > 0)
            {
                diffTime = changes[changes.Count - 1].Key;
            }
            return result;
        }
    }
}
