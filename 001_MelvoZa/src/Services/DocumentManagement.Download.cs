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
        /// The version a download of the file sends, for a signed-in user: the version asked for (it must be
        /// one of the file's when a file is named), else the file's current version.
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
            return result;
        }

        /// <summary>
        /// Records a download of the file (or folder) in the operation log, with the address it went to and the
        /// publish code it came through.
        /// </summary>
        public int SendDownloadMessage(string token, int fileId, bool isFolderObj, string userHostAddress, string code = "")
        {
            string name;
            int parentId;
            if (isFolderObj)
            {
                DmsFolderDataEntity folder = GetFolderEntity(fileId);
                name = folder?.FolderName;
                parentId = folder?.ParentFolderId ?? 0;
            }
            else
            {
                DmsFileDataEntity file = GetFileEntity(fileId);
                name = file?.FileName;
                parentId = file?.ParentFolderId ?? 0;
            }
            if (name == null)
            {
                return isFolderObj ? EDoc2WebCode.DS_FolderNotFound : EDoc2WebCode.DS_FileNotFound;
            }
            DmsFolderDataEntity parent = GetFolderEntity(parentId);
            _instance.LogManagement.InsertLogOperation(token, Log.LogOperationType.FileDownload, fileId, name, parentId, parent?.FolderName, string.IsNullOrEmpty(code) ? userHostAddress : userHostAddress + " " + code);
            return EDoc2WebCode.OK;
        }

        public int SendFileVersionDownloadMessage(string token, int fileId, string userHostAddress)
        {
            return SendDownloadMessage(token, fileId, false, userHostAddress);
        }

        /// <summary>
        /// The files (finished uploads) directly in the folder, by name, for a signed-in user.
        /// </summary>
        public int GetChildFileList(string token, int folderId, out List<IEDoc2File> childFileList)
        {
            childFileList = null;
            int result = CheckToken(token);
            if (result == (int)EDocErrorCode.Success)
            {
                childFileList = _instance.DataProviderManager.DmsFileDataProvider
                    .Query(f => f.ParentFolderId == folderId && !f.IsDeleted && f.FileState != (int)EDoc2FileStatus.Uploading)
                    .OrderBy(f => f.FileName).Select(ToFile).ToList();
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
                .Query(f => !f.IsDeleted && f.FolderPath.StartsWith(below)).ToList();
            List<DmsFileDataEntity> files = _instance.DataProviderManager.DmsFileDataProvider
                .Query(f => !f.IsDeleted && f.FileState != (int)EDoc2FileStatus.Uploading && (f.ParentFolderId == folderId || f.FilePath.StartsWith(below))).ToList();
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
    }
}
