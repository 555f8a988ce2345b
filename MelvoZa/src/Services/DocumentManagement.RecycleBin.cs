using System;
using System.Collections.Generic;
using System.Linq;
using MelvoZa.Common;
using MelvoZa.Data.DataEntities;
using MelvoZa.Document;
using MelvoZa.Dto.Org;
using MelvoZa.PermCtrl.DocPerm;

namespace MelvoZa.Services
{
    /// <summary>
    /// The recycle bin: the folders and files deleted into it (marked deleted, with when and by whom; what is
    /// inside a deleted folder goes with it), its pages, restoring them to their place and purging them for
    /// good with their content. Each call does its work before it answers; the task id it gives is done.
    /// </summary>
    public partial class DocumentManagement
    {
        public int GetDeleteFolderSizeChildCount(string token, int folderId, out IFolderSizeChildCacheEntity folderSize)
        {
            folderSize = null;
            int result = CheckToken(token);
            return result == EDoc2WebCode.OK ? CountFolder(_instance.DataProviderManager.DmsFolderDataProvider.SelectByPrimaryKeys(folderId), out folderSize) : result;
        }

        public int GetDeleteFolderSizeChildCountByPath(string token, string path, out IFolderSizeChildCacheEntity folderSize)
        {
            folderSize = null;
            int result = CheckToken(token);
            return result == EDoc2WebCode.OK ? CountFolder(_instance.DataProviderManager.DmsFolderDataProvider.SelectFirstOrDefault(f => f.FolderPath == path), out folderSize) : result;
        }

        /// <summary>
        /// A page (from 1) of what the token's user deleted into the recycle bin, folders first, by the order
        /// field (deleteTime, name or size) and a part of the name; the page size is given back.
        /// </summary>
        public int GetPagedRecycleBin(string token, int pageNum, int pageSize, string pageType, string orderField, bool orderDesc, string searchKey, out int outPageSize, out int childFolderCount, out int childFileCount, out int totalEntryCount, out List<IEDoc2Folder> folders, out List<IEDoc2File> files)
        {
            outPageSize = pageSize;
            childFolderCount = childFileCount = totalEntryCount = 0;
            folders = null;
            files = null;
            UserInfoOf(token, out int userId, out int result);
            if (result != EDoc2WebCode.OK)
            {
                return result;
            }
            List<DmsFolderDataEntity> deletedFolders = DeletedFolders(new[] { userId }, DateTime.MinValue, DateTime.MinValue, searchKey);
            List<DmsFileDataEntity> deletedFiles = DeletedFiles(new[] { userId }, DateTime.MinValue, DateTime.MinValue, searchKey);
            childFolderCount = deletedFolders.Count;
            childFileCount = deletedFiles.Count;
            totalEntryCount = childFolderCount + childFileCount;
            List<object> page = Order(deletedFolders, deletedFiles, orderField, orderDesc).Skip(Math.Max(0, pageNum - 1) * pageSize).Take(pageSize).ToList();
            folders = page.OfType<DmsFolderDataEntity>().Select(ToFolder).ToList();
            files = page.OfType<DmsFileDataEntity>().Select(ToFile).ToList();
            return EDoc2WebCode.OK;
        }

        /// <summary>
        /// A page of what in the recycle bins the user had the right to delete (all of it for the administrator),
        /// filtered by who deleted it (ids "3,7"), the days it was deleted between (MinValue: no bound) and parts
        /// of names ("a,b"); each row tells the object's kind ("Type": 1 folder, 2 file, 32 shortcut), id
        /// ("ExtImg"), name, path, who deleted it and when.
        /// </summary>
        public int GetPagedPurgeBin(string token, int pageNum, int pageSize, string orderField, bool orderDesc, out int pageCount, out int totalCount, out List<Dictionary<string, object>> rows, string userIds, DateTime timeStart, DateTime timeEnd, string objNames)
        {
            pageCount = totalCount = 0;
            rows = new List<Dictionary<string, object>>();
            int result = _instance.OrgnizationManagement.GetCurrentUserInfo(token, out UserInfo user);
            if (result != EDoc2WebCode.OK)
            {
                return result;
            }
            int[] users = string.IsNullOrEmpty(userIds) ? null : userIds.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(int.Parse).ToArray();
            var deletedFolders = new List<DmsFolderDataEntity>();
            var deletedFiles = new List<DmsFileDataEntity>();
            foreach (string name in string.IsNullOrEmpty(objNames) ? new[] { string.Empty } : objNames.Split(','))
            {
                deletedFolders = deletedFolders.Union(DeletedFolders(users, timeStart, timeEnd, name)).GroupBy(f => f.FolderId).Select(g => g.First()).ToList();
                deletedFiles = deletedFiles.Union(DeletedFiles(users, timeStart, timeEnd, name)).GroupBy(f => f.FileId).Select(g => g.First()).ToList();
            }
            deletedFolders.RemoveAll(f => !Deletable(user, f, null));
            deletedFiles.RemoveAll(f => !Deletable(user, null, f));
            totalCount = deletedFolders.Count + deletedFiles.Count;
            pageCount = pageSize <= 0 ? 0 : (totalCount + pageSize - 1) / pageSize;
            foreach (object item in Order(deletedFolders, deletedFiles, orderField, orderDesc).Skip(Math.Max(0, pageNum - 1) * pageSize).Take(pageSize))
            {
                var folder = item as DmsFolderDataEntity;
                var file = item as DmsFileDataEntity;
                rows.Add(new Dictionary<string, object>
                {
                    { "ObjId", folder != null ? "folder_" + folder.FolderId : "file_" + file.FileId },
                    { "ExtImg", folder != null ? folder.FolderId : file.FileId },
                    { "Type", folder != null ? (int)EDoc2AccessType.Folder : (file.FileType == 32 ? 32 : (int)EDoc2AccessType.File) },
                    { "name", folder != null ? folder.FolderName : file.FileName },
                    { "ObjName", folder != null ? folder.FolderName : file.FileName },
                    { "path", folder != null ? folder.FolderPath : file.FilePath },
                    { "OptUserName", folder != null ? folder.FolderDeleteOperatorName : file.FileDeleteOperatorName },
                    { "OptTime", folder != null ? folder.FolderDeleteTime : file.FileDeleteTime }
                });
            }
            return EDoc2WebCode.OK;
        }

        /// <summary>
        /// Purges everything the token's user deleted.
        /// </summary>
        public int ClearAllAsync(string token, out string taskId)
        {
            taskId = Guid.NewGuid().ToString("N");
            UserInfoOf(token, out int userId, out int result);
            if (result != EDoc2WebCode.OK)
            {
                return result;
            }
            return Purge(DeletedFolders(new[] { userId }, DateTime.MinValue, DateTime.MinValue, null), DeletedFiles(new[] { userId }, DateTime.MinValue, DateTime.MinValue, null));
        }

        /// <summary>
        /// Purges what was deleted from under the folder path (a team's folder, say) that the user had the right to delete.
        /// </summary>
        public int ClearAllFileAsync(string token, string path, out string taskId)
        {
            taskId = Guid.NewGuid().ToString("N");
            int result = _instance.OrgnizationManagement.GetCurrentUserInfo(token, out UserInfo user);
            if (result != EDoc2WebCode.OK)
            {
                return result;
            }
            string inside = path + "\\";
            return Purge(DeletedFolders(null, DateTime.MinValue, DateTime.MinValue, null).Where(f => f.FolderPath.StartsWith(inside) && Deletable(user, f, null)).ToList(),
                DeletedFiles(null, DateTime.MinValue, DateTime.MinValue, null).Where(f => (f.FilePath == path || f.FilePath.StartsWith(inside)) && Deletable(user, null, f)).ToList());
        }

        /// <summary>
        /// Purges the folders and files of the recycle bin that the ids name; access denied unless the user had the
        /// right to delete each of them.
        /// </summary>
        public int ClearAsync(string token, int[] folderIds, int[] fileIds, out string taskId)
        {
            taskId = Guid.NewGuid().ToString("N");
            int result = _instance.OrgnizationManagement.GetCurrentUserInfo(token, out UserInfo user);
            if (result != EDoc2WebCode.OK)
            {
                return result;
            }
            List<DmsFolderDataEntity> folders = BinFolders(folderIds);
            List<DmsFileDataEntity> files = BinFiles(fileIds);
            if (folders.Contains(null) || files.Contains(null))
            {
                return EDoc2WebCode.DS_FileNotFound;
            }
            result = CheckPermission(user, (int)DocPermMask.DeleteFolder, folders, files);
            return result == EDoc2WebCode.OK ? Purge(folders, files) : result;
        }

        /// <summary>
        /// Deletes the folders and files for good, whether they are in the recycle bin or not.
        /// </summary>
        public int ClearAsyncBack(string token, int[] folderIds, int[] fileIds, out string taskId)
        {
            int result = DeleteAsync(token, new int[0], (fileIds ?? new int[0]).Where(id => GetFileEntity(id) != null).ToArray(), true, out taskId);
            result = result == EDoc2WebCode.OK ? DeleteAsync(token, (folderIds ?? new int[0]).Where(id => GetFolderEntity(id) != null).ToArray(), new int[0], true, out taskId) : result;
            return result == EDoc2WebCode.OK ? ClearAsync(token, folderIds, fileIds, out taskId) : result;
        }

        /// <summary>
        /// Restores the folders and files into another folder (where no object of the same name is).
        /// </summary>
        public int RestoreAsync(string token, int[] folderIds, int[] fileIds, int targetFolderId, bool keepPermission, out string taskId)
        {
            taskId = Guid.NewGuid().ToString("N");
            DmsFolderDataEntity target = GetFolderEntity(targetFolderId);
            if (target == null)
            {
                return EDoc2WebCode.DS_FolderNotFound;
            }
            return Restore(token, folderIds, fileIds, target);
        }

        /// <summary>
        /// Restores the folders and files to the folders they were deleted from.
        /// </summary>
        public int RestoreAsync(string token, int[] folderIds, int[] fileIds, out string taskId)
        {
            taskId = Guid.NewGuid().ToString("N");
            return Restore(token, folderIds, fileIds, null);
        }

        /// <summary>
        /// Restores what was purged into the recycle bin to its place (the administrator's view of the bins).
        /// </summary>
        public int UndoPurgeBin(string token, int[] folderIds, int[] fileIds)
        {
            return Restore(token, folderIds, fileIds, null);
        }

        /// <summary>
        /// Restores into the target, or into each one's own folder: that folder must exist (not deleted) and hold
        /// nothing of the same name. Access denied unless the user had the right to delete each of them.
        /// </summary>
        private int Restore(string token, int[] folderIds, int[] fileIds, DmsFolderDataEntity target)
        {
            int result = _instance.OrgnizationManagement.GetCurrentUserInfo(token, out UserInfo user);
            if (result == EDoc2WebCode.OK)
            {
                result = CheckPermission(user, (int)DocPermMask.DeleteFolder, BinFolders(folderIds).Where(f => f != null), BinFiles(fileIds).Where(f => f != null));
            }
            if (result != EDoc2WebCode.OK)
            {
                return result;
            }
            foreach (int folderId in folderIds ?? new int[0])
            {
                DmsFolderDataEntity folder = _instance.DataProviderManager.DmsFolderDataProvider.SelectFirstOrDefault(f => f.FolderId == folderId && f.IsDeleted);
                DmsFolderDataEntity parent = folder == null ? null : target ?? GetFolderEntity(folder.ParentFolderId);
                if (parent == null)
                {
                    return EDoc2WebCode.DS_FolderNotFound;
                }
                if (SiblingNamed(parent.FolderId, folder.FolderName, folder.FolderId) != null)
                {
                    return EDoc2WebCode.DS_FileNameIsAlreadyExistsInThisFolder;
                }
                string oldPath = folder.FolderPath;
                List<DmsFolderDataEntity> insideFolders = FolderTree(folder).Where(f => f.FolderId != folder.FolderId).ToList();
                folder.IsDeleted = false;
                folder.FolderDeleteTime = null;
                folder.FolderDeleteOperator = null;
                folder.FolderDeleteOperatorName = null;
                folder.ParentFolderId = parent.FolderId;
                folder.FolderPath = parent.FolderPath + "\\" + folder.FolderId;
                _instance.DataProviderManager.DmsFolderDataProvider.Update(folder);
                foreach (DmsFolderDataEntity inside in insideFolders)
                {
                    inside.FolderPath = folder.FolderPath + inside.FolderPath.Substring(oldPath.Length);
                    _instance.DataProviderManager.DmsFolderDataProvider.Update(inside);
                }
                foreach (DmsFileDataEntity file in _instance.DataProviderManager.DmsFileDataProvider.Query(f => f.FilePath.Length >= oldPath.Length).Where(f => f.FilePath == oldPath || f.FilePath.StartsWith(oldPath + "\\")))
                {
                    file.FilePath = folder.FolderPath + file.FilePath.Substring(oldPath.Length);
                    _instance.DataProviderManager.DmsFileDataProvider.Update(file);
                }
            }
            foreach (int fileId in fileIds ?? new int[0])
            {
                DmsFileDataEntity file = _instance.DataProviderManager.DmsFileDataProvider.SelectFirstOrDefault(f => f.FileId == fileId && f.IsDeleted);
                DmsFolderDataEntity parent = file == null ? null : target ?? GetFolderEntity(file.ParentFolderId);
                if (file == null)
                {
                    return EDoc2WebCode.DS_FileNotFound;
                }
                if (parent == null)
                {
                    return EDoc2WebCode.DS_FolderNotFound;
                }
                if (_instance.DataProviderManager.DmsFileDataProvider.QueryCount(f => f.ParentFolderId == parent.FolderId && f.FileName == file.FileName && !f.IsDeleted) > 0)
                {
                    return EDoc2WebCode.DS_FileNameIsAlreadyExistsInThisFolder;
                }
                file.IsDeleted = false;
                file.FileDeleteTime = null;
                file.FileDeleteOperator = null;
                file.FileDeleteOperatorName = null;
                file.ParentFolderId = parent.FolderId;
                file.FilePath = parent.FolderPath;
                _instance.DataProviderManager.DmsFileDataProvider.Update(file);
                AddToFolder(parent.FolderId, 1, file.FileCurSize);
            }
            return EDoc2WebCode.OK;
        }

        /// <summary>
        /// Deletes for good the deleted folders (with what is in them) and files, their versions and content.
        /// </summary>
        private int Purge(List<DmsFolderDataEntity> folders, List<DmsFileDataEntity> files)
        {
            foreach (DmsFolderDataEntity folder in folders)
            {
                foreach (DmsFolderDataEntity inside in FolderTree(folder))
                {
                    files.AddRange(_instance.DataProviderManager.DmsFileDataProvider.Query(f => f.ParentFolderId == inside.FolderId));
                    _instance.DataProviderManager.DmsFolderDataProvider.Delete(inside);
                }
            }
            foreach (DmsFileDataEntity file in files)
            {
                foreach (DmsFileVerDataEntity fileVer in _instance.DataProviderManager.DmsFileVerDataProvider.Query(v => v.FileId == file.FileId))
                {
                    DeleteFileVerWithContent(fileVer);
                }
                _instance.DataProviderManager.DmsFileDataProvider.Delete(file);
            }
            return EDoc2WebCode.OK;
        }

        /// <summary>
        /// Whether the user had the right to delete (DocPermMask.DeleteFolder) the deleted folder or file; the
        /// administrator holds every right.
        /// </summary>
        private bool Deletable(UserInfo user, DmsFolderDataEntity folder, DmsFileDataEntity file)
        {
            return CheckPermission(user, (int)DocPermMask.DeleteFolder, new[] { folder }.Where(f => f != null), new[] { file }.Where(f => f != null)) == EDoc2WebCode.OK;
        }

        /// <summary>
        /// The folders and files of the recycle bin that the ids name (null for one that is not in it).
        /// </summary>
        private List<DmsFolderDataEntity> BinFolders(int[] folderIds)
        {
            return (folderIds ?? new int[0]).Select(id => _instance.DataProviderManager.DmsFolderDataProvider.SelectFirstOrDefault(f => f.FolderId == id && f.IsDeleted)).ToList();
        }

        private List<DmsFileDataEntity> BinFiles(int[] fileIds)
        {
            return (fileIds ?? new int[0]).Select(id => _instance.DataProviderManager.DmsFileDataProvider.SelectFirstOrDefault(f => f.FileId == id && f.IsDeleted)).ToList();
        }

        private List<DmsFolderDataEntity> DeletedFolders(int[] userIds, DateTime from, DateTime to, string name)
        {
            return _instance.DataProviderManager.DmsFolderDataProvider.Query(f => f.IsDeleted).Where(f =>
                (userIds == null || userIds.Contains(f.FolderDeleteOperator ?? 0))
                && (from == DateTime.MinValue || f.FolderDeleteTime >= from)
                && (to == DateTime.MinValue || f.FolderDeleteTime < to.AddDays(1))
                && (string.IsNullOrEmpty(name) || f.FolderName.IndexOf(name, StringComparison.OrdinalIgnoreCase) >= 0)).ToList();
        }

        private List<DmsFileDataEntity> DeletedFiles(int[] userIds, DateTime from, DateTime to, string name)
        {
            return _instance.DataProviderManager.DmsFileDataProvider.Query(f => f.IsDeleted).Where(f =>
                (userIds == null || userIds.Contains(f.FileDeleteOperator ?? 0))
                && (from == DateTime.MinValue || f.FileDeleteTime >= from)
                && (to == DateTime.MinValue || f.FileDeleteTime < to.AddDays(1))
                && (string.IsNullOrEmpty(name) || f.FileName.IndexOf(name, StringComparison.OrdinalIgnoreCase) >= 0)).ToList();
        }

        /// <summary>
        /// Folders first, then files, each by the field: the name, the size, else the time it was deleted.
        /// </summary>
        private static IEnumerable<object> Order(List<DmsFolderDataEntity> folders, List<DmsFileDataEntity> files, string orderField, bool orderDesc)
        {
            Func<DmsFolderDataEntity, object> folderKey = f => f.FolderDeleteTime;
            Func<DmsFileDataEntity, object> fileKey = f => f.FileDeleteTime;
            if (string.Equals(orderField, "name", StringComparison.OrdinalIgnoreCase))
            {
                folderKey = f => f.FolderName;
                fileKey = f => f.FileName;
            }
            else if (string.Equals(orderField, "size", StringComparison.OrdinalIgnoreCase))
            {
                folderKey = f => f.FolderSize;
                fileKey = f => f.FileCurSize;
            }
            IEnumerable<object> orderedFolders = orderDesc ? folders.OrderByDescending(folderKey) : folders.OrderBy(folderKey);
            IEnumerable<object> orderedFiles = orderDesc ? files.OrderByDescending(fileKey) : files.OrderBy(fileKey);
            return orderedFolders.Concat(orderedFiles);
        }
    }
}
