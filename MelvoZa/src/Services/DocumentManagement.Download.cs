using System;
using System.Collections.Generic;
using System.Linq;
using MelvoZa.Common;
using MelvoZa.Data.DataEntities;
using MelvoZa.Document;

namespace MelvoZa.Services
{
    /// <summary>
    /// What a download reads: the version whose content is sent and the files it names.
    /// </summary>
    public partial class DocumentManagement
    {
        /// <summary>
        /// The version a download of the file sends, for a signed-in user who holds the required permission bits on
        /// the file: the version asked for (it must be one of the file's when a file is named), else the file's
        /// current version.
        /// </summary>
        public int GetPhysicalFileVer(string token, int fileId, int fileVerId, int requiredPermission, out IEDoc2FileVer fileVer)
        {
            fileVer = null;
            int result = CheckToken(token);
            if (result != (int)EDocErrorCode.Success)
            {
                return EDoc2WebCode.DS_TokenInvalid;
            }
            if (fileVerId <= 0)
            {
                DmsFileDataEntity file = GetFileEntity(fileId);
                if (file == null)
                {
                    return EDoc2WebCode.DS_FileNotFound;
                }
                fileVerId = file.FileCurVerId;
            }
            result = GetFileVerById(fileVerId, out fileVer);
            if (result == (int)EDocErrorCode.Success && fileId > 0 && fileVer.File_Id != fileId)
            {
                fileVer = null;
                result = EDoc2WebCode.DS_FileVersionNotFoundById;
            }
            if (result == (int)EDocErrorCode.Success && GetFileUserPermission(token, fileVer.File_Id, out int permission) == (int)EDocErrorCode.Success && (permission & requiredPermission) != requiredPermission)
            {
                fileVer = null;
                result = EDoc2WebCode.DS_AccessDenyed;
            }
            return result;
        }

        /// <summary>
        /// The folder's size and counts, of what is directly in it and of all under it: the folders below it
        /// and the files in it and in them (finished uploads, deleted ones left out), with their current sizes.
        /// </summary>
        public int GetFolderSizeChildCount(int folderId, out IFolderSizeChildCacheEntity folderSize, bool refresh)
        {
            return CountFolder(GetFolderEntity(folderId), out folderSize);
        }

        private int CountFolder(DmsFolderDataEntity folder, out IFolderSizeChildCacheEntity folderSize)
        {
            folderSize = null;
            if (folder == null)
            {
                return EDoc2WebCode.DS_FolderNotFound;
            }
            int folderId = folder.FolderId;
            string below = folder.FolderPath + "\\";
            List<DmsFolderDataEntity> folders = _instance.DataProviderManager.DmsFolderDataProvider
                .Query(f => !f.IsDeleted).Where(f => f.FolderPath.StartsWith(below)).ToList();
            List<DmsFileDataEntity> files = _instance.DataProviderManager.DmsFileDataProvider
                .Query(f => !f.IsDeleted && f.FileState != (int)EDoc2FileStatus.Uploading).Where(f => f.ParentFolderId == folderId || f.FilePath.StartsWith(below)).ToList();
            folderSize = new FolderSizeChildCacheEntity
            {
                FolderSize = files.Sum(f => f.FileCurSize),
                ChildFiles = files.Count,
                ChildFolders = folders.Count,
                ChildFileCurr = files.Count(f => f.ParentFolderId == folderId),
                ChildFolderCurr = folders.Count(f => f.ParentFolderId == folderId)
            };
            return (int)EDocErrorCode.Success;
        }

        /// <summary>
        /// The files of a list of ids ("3,5,8") that exist, in the list's order (none for no list).
        /// </summary>
        public int GetFileByFileIds(string token, string fileIds, out List<IEDoc2File> fileList)
        {
            fileList = null;
            int result = CheckToken(token);
            if (result == (int)EDocErrorCode.Success)
            {
                fileList = (fileIds ?? string.Empty).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries)
                    .Select(id => ToFile(GetFileEntity(Convert.ToInt32(id))))
                    .Where(file => file != null)
                    .ToList();
            }
            return result;
        }

        public int GetFolderSizeChildCount(int folderId, out IFolderSizeChildCacheEntity folderSize)
        {
            return GetFolderSizeChildCount(folderId, out folderSize, false);
        }
    }
}
