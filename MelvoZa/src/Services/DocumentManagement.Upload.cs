using System;
using System.Collections;
using System.IO;
using System.Linq;
using MelvoZa.Common;
using MelvoZa.Data.DataEntities;
using MelvoZa.Document;
using MelvoZa.Dto.Org;
using MelvoZa.FDFS;
using MelvoZa.FileAgent;
using MelvoZa.PermCtrl.DocPerm;

namespace MelvoZa.Services
{
    /// <summary>
    /// Files and their versions as an upload makes them: a file (or version) is created in the uploading state
    /// under the folder's rules, its content is written by the file agent, then it is made normal.
    /// </summary>
    public partial class DocumentManagement
    {
        /// <summary>
        /// Creates a file and its first version (1.0) in the folder, both uploading, after the folder's checks:
        /// the user's permission to upload into it (DocPermMask.UpdateFolder, as the mobile upload reads it; the
        /// attachments' folder stands outside the folder permissions), a name without '\ / : * ? " &lt; &gt; |',
        /// an extension the folder (or the nearest folder above it that has a list) doesn't forbid, a size within
        /// the folder's largest file and free space, and no other file of the same name in the folder.
        /// </summary>
        public int CreateFile(int regionId, string token, int folderId, string fileName, string fileRemark, string fileCode, string fileExtName, string contentType, int securityLevelId, long fileSize, bool isSecurity, DateTime? effectiveTime, DateTime? expirationTime, out IEDoc2File file, bool cipherText = false)
        {
            file = null;
            int result = _instance.OrgnizationManagement.GetCurrentUserInfo(token, out UserInfo user);
            if (result != (int)EDocErrorCode.Success)
            {
                return EDoc2WebCode.DS_TokenInvalid;
            }
            int userId = user.IdentityId;
            DmsFolderDataEntity folder = GetFolderEntity(folderId);
            if (folder == null)
            {
                return EDoc2WebCode.DS_FolderNotFound;
            }
            result = CheckPermission(user, (int)DocPermMask.UpdateFolder, folderId == TopAttachmentFolderId ? new DmsFolderDataEntity[0] : new[] { folder }, new DmsFileDataEntity[0]);
            if (result != (int)EDocErrorCode.Success)
            {
                return result;
            }
            if (string.IsNullOrWhiteSpace(fileName) || fileName.IndexOfAny(new[] { '\\', '/', ':', '*', '?', '"', '<', '>', '|' }) >= 0)
            {
                return EDoc2WebCode.DS_FileNameFormatError;
            }
            result = CheckFolderRules(folder, fileExtName, fileSize);
            if (result != (int)EDocErrorCode.Success)
            {
                return result;
            }
            if (folder.FolderMaxFolderSize > 0 && folder.FolderSize + fileSize > folder.FolderMaxFolderSize)
            {
                return EDoc2WebCode.DS_FileSizeExceedMaxSpace;
            }
            if (_instance.DataProviderManager.DmsFileDataProvider.QueryCount(f => f.ParentFolderId == folderId && f.FileName == fileName && !f.IsDeleted) > 0)
            {
                return EDoc2WebCode.DS_FileNameIsAlreadyExistsInThisFolder;
            }
            DateTime now = DateTime.Now;
            var entity = new DmsFileDataEntity
            {
                FileName = fileName,
                FileExtName = fileExtName,
                FilePath = folder.FolderPath,
                ParentFolderId = folderId,
                FileState = (int)EDoc2FileStatus.Uploading,
                FileRemark = fileRemark,
                FileCreateTime = now,
                FileCreateOperator = userId,
                FileModifyTime = now,
                FileModifyOperator = userId,
                SecurityLevelId = securityLevelId,
                FileType = (int)EDoc2File.FileTypeEnum.File
            };
            entity.FileId = (int)_instance.DataProviderManager.DmsFileDataProvider.Insert(entity);
            entity.FileLastVerId = InsertFileVer(regionId, entity.FileId, fileName, fileExtName, fileSize, 1, 0, userId);
            _instance.DataProviderManager.DmsFileDataProvider.Update(entity);
            file = ToFile(entity);
            return (int)EDocErrorCode.Success;
        }

        /// <summary>
        /// A new major version of the file (the last version's number plus one), uploading.
        /// </summary>
        public int CreateFileVersion(int regionId, string token, int fileId, long length, string fileName, string fileExtName, int operatorId, out FileVerValueInfo fileVerValueInfo, string strategy = "")
        {
            return CreateFileVer(regionId, token, fileId, length, fileName, fileExtName, false, out fileVerValueInfo);
        }

        /// <summary>
        /// A new minor version of the file (the last version's major number, its minor number plus one), uploading.
        /// </summary>
        public int CreateFileSubVersion(int regionId, string token, int fileId, long length, string fileName, string fileExtName, int operatorId, out FileVerValueInfo fileVerValueInfo)
        {
            return CreateFileVer(regionId, token, fileId, length, fileName, fileExtName, true, out fileVerValueInfo);
        }

        /// <summary>
        /// Ends the upload of a new version: it becomes the file's current version with its size. Overlaying
        /// the latest version removes the version it replaces, which gives the new one its number.
        /// </summary>
        public int CompleteFileverForStrategyUpdate(string token, int fileId, int fileVerId, long fileLength, EdocFileVerUpdateStrategy strategy, string fileMd5, string headMd5, string fileRemark, DateTime modifyTime)
        {
            UserInfoOf(token, out int userId, out int result);
            DmsFileDataEntity file = GetFileEntity(fileId);
            DmsFileVerDataEntity fileVer = _instance.DataProviderManager.DmsFileVerDataProvider.SelectByPrimaryKeys(fileVerId);
            if (result != (int)EDocErrorCode.Success || file == null || fileVer == null || fileVer.FileId != fileId)
            {
                return result != (int)EDocErrorCode.Success ? EDoc2WebCode.DS_TokenInvalid : EDoc2WebCode.DS_FileNotFound;
            }
            DmsFileVerDataEntity replaced = _instance.DataProviderManager.DmsFileVerDataProvider.SelectByPrimaryKeys(file.FileCurVerId);
            if (strategy == EdocFileVerUpdateStrategy.OverlayLatestVersion && replaced != null && replaced.FileVerId != fileVerId)
            {
                fileVer.FileVerNum = replaced.FileVerNum;
                fileVer.FileSubVerNum = replaced.FileSubVerNum;
                DeleteFileVerWithContent(replaced);
            }
            fileVer.FileVerSize = fileLength;
            fileVer.FileVerState = (int)EDoc2FileStatus.Normal;
            fileVer.FileVerRemark = fileRemark ?? fileVer.FileVerRemark;
            _instance.DataProviderManager.DmsFileVerDataProvider.Update(fileVer);
            long previousSize = file.FileCurSize;
            file.FileCurVerId = fileVerId;
            file.FileLastVerId = fileVerId;
            file.FileCurSize = fileLength;
            file.FileModifyTime = modifyTime == default(DateTime) ? DateTime.Now : modifyTime;
            file.FileModifyOperator = userId;
            _instance.DataProviderManager.DmsFileDataProvider.Update(file);
            AddToFolder(file.ParentFolderId, 0, fileLength - previousSize);
            _instance.SearchManagement.IndexFile(fileId);
            return (int)EDocErrorCode.Success;
        }

        public int CompleteFileverForStrategyUpdate(string token, int fileId, int fileVerId, long fileLength, EdocFileVerUpdateStrategy strategy, string remark = null, DateTime? verTime = null)
        {
            return CompleteFileverForStrategyUpdate(token, fileId, fileVerId, fileLength, strategy, null, null, remark, verTime ?? DateTime.Now);
        }

        /// <summary>
        /// Ends the upload of a new file: it and its last version become normal, the folder counts it, and the
        /// upload is written to the operation log.
        /// </summary>
        public int SetFileStateNormal(string token, int fileId)
        {
            DmsFileDataEntity file = GetFileEntity(fileId);
            if (file == null)
            {
                return EDoc2WebCode.DS_FileNotFound;
            }
            DmsFileVerDataEntity fileVer = _instance.DataProviderManager.DmsFileVerDataProvider.SelectByPrimaryKeys(file.FileLastVerId);
            fileVer.FileVerState = (int)EDoc2FileStatus.Normal;
            _instance.DataProviderManager.DmsFileVerDataProvider.Update(fileVer);
            bool wasUploading = file.FileState == (int)EDoc2FileStatus.Uploading;
            file.FileState = (int)EDoc2FileStatus.Normal;
            file.FileCurVerId = fileVer.FileVerId;
            file.FileCurSize = fileVer.FileVerSize;
            _instance.DataProviderManager.DmsFileDataProvider.Update(file);
            if (wasUploading)
            {
                AddToFolder(file.ParentFolderId, 1, fileVer.FileVerSize);
                _instance.LogManagement.InsertLogOperation(token, MelvoZa.Log.LogOperationType.FileUpload, file.FileId, file.FileName, file.ParentFolderId, GetFolderEntity(file.ParentFolderId)?.FolderName, null);
                GetFileById(fileId, out IEDoc2File uploaded);
                SendSubscriptionMessages(_instance.EDoc2Managers.SignedInUserManager.GetSignedInUserId(token), uploaded, (int)MelvoZa.Log.LogOperationType.FileUpload);
            }
            _instance.SearchManagement.IndexFile(fileId);
            return (int)EDocErrorCode.Success;
        }

        /// <summary>
        /// Removes a file whose upload failed, its versions and what of their content was written.
        /// </summary>
        public int UndoCreateFile(string token, int fileId)
        {
            DmsFileDataEntity file = GetFileEntity(fileId);
            if (file == null)
            {
                return EDoc2WebCode.DS_FileNotFound;
            }
            foreach (DmsFileVerDataEntity fileVer in _instance.DataProviderManager.DmsFileVerDataProvider.Query(v => v.FileId == fileId))
            {
                DeleteFileVerWithContent(fileVer);
            }
            _instance.DataProviderManager.DmsFileDataProvider.Delete(file);
            return (int)EDocErrorCode.Success;
        }

        /// <summary>
        /// The top folder of the attachments.
        /// </summary>
        public int GetAttachRootId(out int attachRootId)
        {
            attachRootId = TopAttachmentFolderId;
            return (int)EDocErrorCode.Success;
        }

        public int GetFileById(int fileId, out IEDoc2File file)
        {
            file = ToFile(GetFileEntity(fileId));
            return file == null ? EDoc2WebCode.DS_FileNotFound : (int)EDocErrorCode.Success;
        }

        public int GetFileById(string token, int fileId, out IEDoc2File file)
        {
            file = null;
            int result = CheckToken(token);
            return result == (int)EDocErrorCode.Success ? GetFileById(fileId, out file) : result;
        }

        public int GetFileVerById(int fileVerId, out IEDoc2FileVer fileVer)
        {
            fileVer = ToFileVer(_instance.DataProviderManager.DmsFileVerDataProvider.SelectByPrimaryKeys(fileVerId));
            return fileVer == null ? EDoc2WebCode.DS_FileVersionNotFoundById : (int)EDocErrorCode.Success;
        }

        public int GetFileByFileVerId(int fileVerId, out IEDoc2File file)
        {
            DmsFileVerDataEntity fileVer = _instance.DataProviderManager.DmsFileVerDataProvider.SelectByPrimaryKeys(fileVerId);
            file = fileVer == null ? null : ToFile(GetFileEntity(fileVer.FileId));
            return file == null ? EDoc2WebCode.DS_FileNotFound : (int)EDocErrorCode.Success;
        }

        public int GetFileByFileVerId(string token, int fileVerId, out IEDoc2File file)
        {
            file = null;
            int result = CheckToken(token);
            return result == (int)EDocErrorCode.Success ? GetFileByFileVerId(fileVerId, out file) : result;
        }

        /// <summary>
        /// A new version of the file, uploading, by a user with the permission to edit the file (DocPermMask.UpdateFolder)
        /// and under its folder's extension and largest file rules, as a new file.
        /// </summary>
        private int CreateFileVer(int regionId, string token, int fileId, long length, string fileName, string fileExtName, bool minor, out FileVerValueInfo fileVerValueInfo)
        {
            fileVerValueInfo = null;
            int result = _instance.OrgnizationManagement.GetCurrentUserInfo(token, out UserInfo user);
            if (result != (int)EDocErrorCode.Success)
            {
                return EDoc2WebCode.DS_TokenInvalid;
            }
            int userId = user.IdentityId;
            DmsFileDataEntity file = GetFileEntity(fileId);
            if (file == null)
            {
                return EDoc2WebCode.DS_FileNotFound;
            }
            result = CheckPermission(user, (int)DocPermMask.UpdateFolder, new DmsFolderDataEntity[0], new[] { file });
            if (result != (int)EDocErrorCode.Success)
            {
                return result;
            }
            if (file.FileState == (int)EDoc2FileStatus.CheckedOut && file.FileCurrentOperatorId != userId)
            {
                return EDoc2WebCode.DS_FileCheckedOut;
            }
            result = CheckFolderRules(_instance.DataProviderManager.DmsFolderDataProvider.SelectByPrimaryKeys(file.ParentFolderId), fileExtName, length);
            if (result != (int)EDocErrorCode.Success)
            {
                return result;
            }
            int fileVerId = AddFileVer(regionId, file, fileName, fileExtName, length, minor, userId);
            fileVerValueInfo = new FileVerValueInfo { FileId = fileId, FileVerId = fileVerId, FileName = fileName, FileSize = length };
            return (int)EDocErrorCode.Success;
        }

        /// <summary>
        /// A new version of the file, waiting for its content (the next major one, or minor: the next of the
        /// last major), made by the user; it becomes the file's last version.
        /// </summary>
        internal int AddFileVer(int regionId, DmsFileDataEntity file, string fileName, string fileExtName, long length, bool minor, int userId)
        {
            DmsFileVerDataEntity last = _instance.DataProviderManager.DmsFileVerDataProvider.Query(v => v.FileId == file.FileId && v.FileVerState == (int)EDoc2FileStatus.Normal)
                .OrderByDescending(v => v.FileVerNum).ThenByDescending(v => v.FileSubVerNum).FirstOrDefault();
            int verNum = last == null ? 1 : (minor ? last.FileVerNum : last.FileVerNum + 1);
            int subVerNum = last == null || !minor ? 0 : last.FileSubVerNum + 1;
            int fileVerId = InsertFileVer(regionId, file.FileId, fileName, fileExtName, length, verNum, subVerNum, userId);
            file.FileLastVerId = fileVerId;
            _instance.DataProviderManager.DmsFileDataProvider.Update(file);
            return fileVerId;
        }

        private int InsertFileVer(int regionId, int fileId, string fileName, string fileExtName, long fileSize, int verNum, int subVerNum, int userId)
        {
            return (int)_instance.DataProviderManager.DmsFileVerDataProvider.Insert(new DmsFileVerDataEntity
            {
                FileId = fileId,
                FileVerName = fileName,
                FileVerExtName = fileExtName,
                FileVerSize = fileSize,
                FileVerNum = verNum,
                FileSubVerNum = subVerNum,
                FileVerState = (int)EDoc2FileStatus.Uploading,
                RegionId = regionId,
                FileVerCreateOperator = userId,
                FileVerCreateTime = DateTime.Now
            });
        }

        /// <summary>
        /// Deletes a version's record and its stored content, in whichever storage holds it.
        /// </summary>
        private void DeleteFileVerWithContent(DmsFileVerDataEntity fileVer)
        {
            _instance.FDFSManagement.GetFileStorageInfo(fileVer.FileVerId, out System.Collections.Generic.IList<EDoc2FileStorageInfo> storages);
            IFileAgent fileAgent = FileAgentBase.Create(FA.FAInstance, _instance);
            foreach (EDoc2FileStorageInfo storage in storages)
            {
                fileAgent.DeleteFileAsync(storage.StorageId, storage.StoragePath).Wait();
            }
            _instance.DataProviderManager.DmsFileVerDataProvider.Delete(fileVer);
        }

        private void AddToFolder(int folderId, int fileCount, long size)
        {
            _instance.DataProviderManager.DmsFolderDataProvider.UpdateBYHQL(
                "update DmsFolderDataEntity set FolderChildFilesCount = FolderChildFilesCount + :fileCount, FolderSize = FolderSize + :size where FolderId = :folderId",
                new Hashtable { { "fileCount", fileCount }, { "size", size }, { "folderId", folderId } });
        }

        /// <summary>
        /// The folder's rules on a new file or version: an extension it lets in, a size within its largest file.
        /// </summary>
        private int CheckFolderRules(DmsFolderDataEntity folder, string fileExtName, long fileSize)
        {
            if (!IsExtensionAllowed(folder, fileExtName))
            {
                return EDoc2WebCode.DS_FileExtensionForbidden;
            }
            return folder.FolderMaxFileSize > 0 && fileSize > folder.FolderMaxFileSize ? EDoc2WebCode.DS_FileSizeExceedMaxFileSize : (int)EDocErrorCode.Success;
        }

        /// <summary>
        /// Whether the folder's extension rule lets a file of this extension in: the folder's list, or the
        /// nearest folder above it that has one; verify type 1 makes the list the allowed extensions, else the
        /// forbidden ones. Extensions are compared without their dot and case.
        /// </summary>
        private bool IsExtensionAllowed(DmsFolderDataEntity folder, string fileExtName)
        {
            DmsFolderDataEntity ruled = folder;
            while (ruled != null && string.IsNullOrWhiteSpace(ruled.FolderForbiddenFileExtensions))
            {
                ruled = ruled.ParentFolderId == 0 ? null : GetFolderEntity(ruled.ParentFolderId);
            }
            if (ruled == null)
            {
                return true;
            }
            string extension = (fileExtName ?? string.Empty).TrimStart('.');
            bool listed = ruled.FolderForbiddenFileExtensions.Split(new[] { ';', ',', '|', ' ' }, StringSplitOptions.RemoveEmptyEntries)
                .Any(e => string.Equals(e.Trim().TrimStart('*').TrimStart('.'), extension, StringComparison.OrdinalIgnoreCase));
            return ruled.FolderExtensionVerifyType == 1 ? listed : !listed;
        }

        private DmsFileDataEntity GetFileEntity(int fileId)
        {
            return _instance.DataProviderManager.DmsFileDataProvider.SelectFirstOrDefault(f => f.FileId == fileId && !f.IsDeleted);
        }

        private IEDoc2File ToFile(DmsFileDataEntity entity)
        {
            if (entity == null)
            {
                return null;
            }
            DmsFileVerDataEntity current = _instance.DataProviderManager.DmsFileVerDataProvider.SelectByPrimaryKeys(entity.FileCurVerId);
            DmsFileVerDataEntity last = _instance.DataProviderManager.DmsFileVerDataProvider.SelectByPrimaryKeys(entity.FileLastVerId);
            return new IEDoc2File
            {
                FileId = entity.FileId,
                FileName = entity.FileName,
                FileExtName = entity.FileExtName,
                FilePath = entity.FilePath,
                ParentFolderId = entity.ParentFolderId,
                FileState = entity.FileState,
                FileCurVerId = entity.FileCurVerId,
                FileCurVerNumStr = current == null ? string.Empty : current.FileVerNum + "." + current.FileSubVerNum,
                FileCurSize = entity.FileCurSize,
                FileCurRemark = current == null ? string.Empty : current.FileVerRemark,
                FileCurCode = entity.FileCode,
                FileLastCode = entity.FileCode,
                FileLastVerId = entity.FileLastVerId,
                FileLastVerNumStr = last == null ? string.Empty : last.FileVerNum + "." + last.FileSubVerNum,
                FileLastSize = last == null ? 0 : last.FileVerSize,
                FileLastVerName = last == null ? entity.FileName : last.FileVerName,
                FileLastVerExtName = last == null ? entity.FileExtName : last.FileVerExtName,
                FileRemark = entity.FileRemark,
                FileCreateTime = entity.FileCreateTime,
                FileCreateOperator = entity.FileCreateOperator,
                FileCreateOperatorName = _instance.OrgnizationManagement.GetUserBasicInfo(entity.FileCreateOperator)?.Name,
                FileModifyTime = entity.FileModifyTime,
                FileModifyOperator = entity.FileModifyOperator,
                FileModifyOperatorName = _instance.OrgnizationManagement.GetUserBasicInfo(entity.FileModifyOperator)?.Name,
                SecurityLevelId = entity.SecurityLevelId,
                FileEffectiveTime = entity.FileEffectiveTime,
                FileExpirationTime = entity.FileExpirationTime,
                FileType = entity.FileType,
                IsDeleted = entity.IsDeleted,
                FileDeleteTime = entity.FileDeleteTime,
                FileDeleteOperatorName = entity.FileDeleteOperatorName,
                FileCurrentOperatorId = entity.FileCurrentOperatorId,
                FileCurrentOperatorName = entity.FileCurrentOperatorName,
                FileCipherText = entity.FileCipherText == true
            };
        }

        internal static IEDoc2FileVer ToFileVer(DmsFileVerDataEntity entity)
        {
            return entity == null ? null : new IEDoc2FileVer
            {
                File_VerId = entity.FileVerId,
                File_Id = entity.FileId,
                File_VerName = entity.FileVerName,
                File_VerExtName = entity.FileVerExtName,
                File_Size = entity.FileVerSize,
                File_VerNum = entity.FileVerNum,
                File_SubVerNum = entity.FileSubVerNum,
                File_Remark = entity.FileVerRemark,
                File_CreateOperator = entity.FileVerCreateOperator,
                File_CreateTime = entity.FileVerCreateTime,
                File_VerCode = entity.FileVerNum + "." + entity.FileSubVerNum,
                Dir_Id = entity.DirId,
                File_CreateType = entity.FileVerCreateType,
                FilePhyStorageName = entity.FilePhyStorageName
            };
        }
    }
}
