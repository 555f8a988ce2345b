using System;
using System.Collections.Generic;
using System.Linq;
using MelvoZa.Common;
using MelvoZa.Data.DataEntities;
using MelvoZa.Document;
using MelvoZa.FileAgent;
using MelvoZa.MetaData;

namespace MelvoZa.Services
{
    /// <summary>
    /// A file's versions: their list, which one is current, deleting them, and the folder's version strategy
    /// that says how many a file keeps.
    /// </summary>
    public partial class EDoc2FileManagement
    {
        public int GetAllFileVersion(string token, int fileId, out List<IEDoc2FileVer> fileVerList)
        {
            fileVerList = null;
            int result = _instance.DocumentManagement.GetFileById(token, fileId, out IEDoc2File file);
            return result == EDoc2WebCode.OK ? GetAllFileVersion(fileId, out fileVerList) : result;
        }

        /// <summary>
        /// The file's finished versions, the newest first.
        /// </summary>
        public int GetAllFileVersion(int fileId, out List<IEDoc2FileVer> fileVerList)
        {
            fileVerList = FinishedVersions(fileId).Select(DocumentManagement.ToFileVer).ToList();
            return EDoc2WebCode.OK;
        }

        /// <summary>
        /// A page (from 1) of the file's finished versions, the newest first, and how many there are.
        /// </summary>
        public int GetFileVersionByPageSize(string token, int fileId, int currentPage, int pageSize, bool secVersion, out int totalCount, out List<IEDoc2FileVer> fileVerList)
        {
            totalCount = 0;
            int result = GetAllFileVersion(token, fileId, out fileVerList);
            if (result == EDoc2WebCode.OK)
            {
                totalCount = fileVerList.Count;
                fileVerList = fileVerList.Skip(Math.Max(0, currentPage - 1) * pageSize).Take(pageSize).ToList();
            }
            return result;
        }

        /// <summary>
        /// The file's newest finished version; null when it has none.
        /// </summary>
        public IEDoc2FileVer GetLastVersion(int fileId, int fileType)
        {
            return FinishedVersions(fileId).Select(DocumentManagement.ToFileVer).FirstOrDefault();
        }

        /// <summary>
        /// Makes an older version of the file its current one again: its content is what the file gives.
        /// </summary>
        public int RollBackCurrentFileVersion(string token, int fileVerId, int fileId)
        {
            DmsFileDataEntity file;
            int result = CheckFileVersion(token, fileVerId, fileId, out file, out DmsFileVerDataEntity fileVer);
            if (result != EDoc2WebCode.OK)
            {
                return result;
            }
            SetCurrentVersion(file, fileVer);
            return EDoc2WebCode.OK;
        }

        /// <summary>
        /// Deletes a version of the file and its content. A file keeps at least one version; when the current
        /// one goes, the newest left becomes current.
        /// </summary>
        public int DeleteFileVersion(string token, int fileVerId, int fileId)
        {
            DmsFileDataEntity file;
            int result = CheckFileVersion(token, fileVerId, fileId, out file, out DmsFileVerDataEntity fileVer);
            if (result != EDoc2WebCode.OK)
            {
                return result;
            }
            List<DmsFileVerDataEntity> versions = FinishedVersions(fileId);
            if (versions.Count < 2)
            {
                return (int)EDocErrorCode.Unsuccessful;
            }
            DeleteVersions(file, new[] { fileVer });
            return EDoc2WebCode.OK;
        }

        /// <summary>
        /// Applies the folder's strategy to the file's major versions: the oldest past MainVersionCount go.
        /// </summary>
        public int DeleteFileLongTimeVerCount(string token, int fileId)
        {
            return DeleteOldVersions(token, fileId, false);
        }

        /// <summary>
        /// Applies the folder's strategy to the file's minor versions: of each major version, the oldest minor
        /// versions past SubVersionCount go.
        /// </summary>
        public int DeleteFileLongTimeSubVerCount(string token, int fileId)
        {
            return DeleteOldVersions(token, fileId, true);
        }

        /// <summary>
        /// A new major version of the file, waiting for its content.
        /// </summary>
        public int CreateFileVersion(int regionId, string token, long fileLength, string fileName, string fileExtName, int fileId, int operatorId, out IEDoc2FileVer fileVer, string strategy)
        {
            fileVer = null;
            int result = _instance.DocumentManagement.CreateFileVersion(regionId, token, fileId, fileLength, fileName, fileExtName, operatorId, out FileVerValueInfo created, strategy);
            if (result == EDoc2WebCode.OK)
            {
                _instance.DocumentManagement.GetFileVerById(created.FileVerId, out fileVer);
            }
            return result;
        }

        /// <summary>
        /// Publishes the file's current version: a new major version is made with its content and becomes current.
        /// </summary>
        public int CreateFileVerAndPublish(string token, int fileId)
        {
            int result = _instance.DocumentManagement.GetFileById(token, fileId, out IEDoc2File file);
            if (result != EDoc2WebCode.OK)
            {
                return result;
            }
            _instance.DocumentManagement.GetFileVerById(file.FileCurVerId, out IEDoc2FileVer current);
            return CopyToNewVersion(token, file, current, EdocFileVerUpdateStrategy.PublishMajorVersion);
        }

        /// <summary>
        /// Makes a new version of the file with the content of a version (of it or of another file), by the strategy.
        /// </summary>
        internal int CopyToNewVersion(string token, IEDoc2File file, IEDoc2FileVer current, EdocFileVerUpdateStrategy strategy)
        {
            int fileId = file.FileId;
            _instance.RuleStorageManagement.GetDownloadRuleResult(token, current.File_VerId, out RuleStorageService.RuleStorageResult readRule);
            _instance.RuleStorageManagement.GetUploadRuleResult(token, file.ParentFolderId, fileId, current.File_Size, true, 0, out RuleStorageService.RuleStorageResult writeRule);
            int result = _instance.DocumentManagement.CreateFileVersion(writeRule.RegionId, token, fileId, current.File_Size, current.File_VerName, current.File_VerExtName, 0, out FileVerValueInfo published);
            if (result != EDoc2WebCode.OK)
            {
                return result;
            }
            IFileAgent fileAgent = FileAgentBase.Create(FA.FAInstance, _instance);
            using (var content = fileAgent.OpenReadAsync(new FAInput(current.File_VerId, FDFS.FileStorageType.FILE_DATA, readRule, current.File_VerName)).Result)
            {
                fileAgent.WriteFileAsync(token, writeRule.RegionId, new FAWriteFileInput(published.FileVerId, FDFS.FileStorageType.FILE_DATA, writeRule, "", "", current.File_Size), content).Wait();
            }
            return _instance.DocumentManagement.CompleteFileverForStrategyUpdate(token, fileId, published.FileVerId, current.File_Size, strategy, null, null, null, DateTime.Now);
        }

        /// <summary>
        /// Checks the file out to the token's user, who becomes its current operator; 708 when another user has
        /// it checked out.
        /// </summary>
        public int CheckOutFileVersion(string token, int fileId)
        {
            int result = CheckedOutFile(token, fileId, false, out DmsFileDataEntity file, out Dto.Org.UserInfo user);
            if (result == EDoc2WebCode.OK)
            {
                file.FileState = (int)EDoc2FileStatus.CheckedOut;
                file.FileCurrentOperatorId = user.IdentityId;
                file.FileCurrentOperatorName = user.Name;
                _instance.DataProviderManager.DmsFileDataProvider.Update(file);
            }
            return result;
        }

        /// <summary>
        /// Checks the file out to the token's user (the operator named), as CheckOutFileVersion(token, fileId).
        /// </summary>
        public int CheckOutFileVersion(string token, int operatorId, string operatorName, IEDoc2File file)
        {
            return CheckOutFileVersion(token, file.FileId);
        }

        /// <summary>
        /// Checks the file in: the user's check-out ends, and the remark is set on the current version.
        /// </summary>
        public int CheckInFileVersion(string token, string remark, int fileId, DateTime? modifyTime)
        {
            int result = UndoCheckedOutFileVersion(token, fileId);
            if (result == EDoc2WebCode.OK && !string.IsNullOrEmpty(remark))
            {
                DmsFileDataEntity file = _instance.DataProviderManager.DmsFileDataProvider.SelectByPrimaryKeys(fileId);
                DmsFileVerDataEntity fileVer = _instance.DataProviderManager.DmsFileVerDataProvider.SelectByPrimaryKeys(file.FileCurVerId);
                fileVer.FileVerRemark = remark;
                _instance.DataProviderManager.DmsFileVerDataProvider.Update(fileVer);
            }
            return result;
        }

        /// <summary>
        /// Ends the token's user's check-out of the file (nothing to do when it isn't checked out).
        /// </summary>
        public int UndoCheckedOutFileVersion(string token, int fileId)
        {
            int result = CheckedOutFile(token, fileId, false, out DmsFileDataEntity file, out Dto.Org.UserInfo user);
            return result == EDoc2WebCode.OK ? EndCheckOut(file) : result;
        }

        /// <summary>
        /// Ends whoever's check-out of the file, for a system administrator.
        /// </summary>
        public int AdminUndoCheckedOutFileVersion(string token, int fileId)
        {
            int result = CheckedOutFile(token, fileId, true, out DmsFileDataEntity file, out Dto.Org.UserInfo user);
            return result == EDoc2WebCode.OK ? EndCheckOut(file) : result;
        }

        /// <summary>
        /// The file, when the token's user may change its check-out: it is not checked out, or by that user, or
        /// the user is a system administrator who asks as one.
        /// </summary>
        private int CheckedOutFile(string token, int fileId, bool asAdministrator, out DmsFileDataEntity file, out Dto.Org.UserInfo user)
        {
            file = null;
            if (_instance.OrgnizationManagement.GetCurrentUserInfo(token, out user) != EDoc2WebCode.OK)
            {
                return EDoc2WebCode.DS_TokenInvalid;
            }
            if (asAdministrator && user.Role != Dto.Org.UserRole.SystemAdministrator)
            {
                return EDoc2WebCode.DS_AccessDenyed;
            }
            file = _instance.DataProviderManager.DmsFileDataProvider.SelectFirstOrDefault(f => f.FileId == fileId && !f.IsDeleted);
            if (file == null)
            {
                return EDoc2WebCode.DS_FileNotFound;
            }
            if (file.FileState == (int)EDoc2FileStatus.CheckedOut && file.FileCurrentOperatorId != user.IdentityId && !asAdministrator)
            {
                return EDoc2WebCode.DS_FileCheckedOut;
            }
            return EDoc2WebCode.OK;
        }

        private int EndCheckOut(DmsFileDataEntity file)
        {
            if (file.FileState == (int)EDoc2FileStatus.CheckedOut)
            {
                file.FileState = (int)EDoc2FileStatus.Normal;
                file.FileCurrentOperatorId = 0;
                file.FileCurrentOperatorName = null;
                _instance.DataProviderManager.DmsFileDataProvider.Update(file);
            }
            return EDoc2WebCode.OK;
        }

        /// <summary>
        /// The metadata types, with their values, bound to a version of the file.
        /// </summary>
        public int GetFileMetaData(int fileVerId, int fileId, out List<IEDoc2MetaObjType> metaObjTypes)
        {
            metaObjTypes = new List<IEDoc2MetaObjType>();
            int result = _instance.DocumentManagement.GetFileVerById(fileVerId, out IEDoc2FileVer fileVer);
            if (result != EDoc2WebCode.OK || fileVer.File_Id != fileId)
            {
                return EDoc2WebCode.DS_FileVersionNotFoundById;
            }
            return _instance.EDoc2MetaDataManagement.GetMetaObjTypes(FileVersionObjType, fileVerId, ref metaObjTypes);
        }

        /// <summary>
        /// Sets the file's tag, in place of the one it had.
        /// </summary>
        public int SetFileTag(string fileTag, int fileId)
        {
            DmsFileTagDataEntity tag = _instance.DataProviderManager.DmsFileTagDataProvider.SelectFirstOrDefault(t => t.FileId == fileId)
                ?? new DmsFileTagDataEntity { FileId = fileId };
            tag.FileTagContent = fileTag;
            if (tag.Id == 0)
            {
                _instance.DataProviderManager.DmsFileTagDataProvider.Insert(tag);
            }
            else
            {
                _instance.DataProviderManager.DmsFileTagDataProvider.Update(tag);
            }
            return EDoc2WebCode.OK;
        }

        /// <summary>
        /// The file's tag; null when it has none.
        /// </summary>
        public int GetFileTag(int fileId, out IEDoc2FileTag fileTag)
        {
            DmsFileTagDataEntity tag = _instance.DataProviderManager.DmsFileTagDataProvider.SelectFirstOrDefault(t => t.FileId == fileId);
            fileTag = tag == null ? null : new IEDoc2FileTag { FileId = tag.FileId, FileTagContent = tag.FileTagContent };
            return EDoc2WebCode.OK;
        }

        public int UpdateFileMeta(string token, List<IEDoc2MetaObjType> metaObjTypes, int fileId, ref int lastVerId)
        {
            return UpdataFileMetaData(token, metaObjTypes, fileId, ref lastVerId);
        }

        /// <summary>
        /// The metadata types, with their values, of the file's latest version, for a signed-in user.
        /// </summary>
        public int GetMetaTypesAndValues(string token, int fileId, out List<IEDoc2MetaObjType> metaObjTypes)
        {
            metaObjTypes = new List<IEDoc2MetaObjType>();
            int result = _instance.DocumentManagement.GetFileById(token, fileId, out IEDoc2File file);
            return result == EDoc2WebCode.OK ? GetMetaTypesAndValues(fileId, ref metaObjTypes) : result;
        }

        private int DeleteOldVersions(string token, int fileId, bool minor)
        {
            int result = _instance.DocumentManagement.GetFileById(token, fileId, out IEDoc2File file);
            if (result != EDoc2WebCode.OK)
            {
                return result;
            }
            IVersionStrategy strategy = GetVersionStrategy(file.ParentFolderId);
            int keep = minor ? strategy.SubVersionCount : strategy.MainVersionCount;
            if (keep < 1)
            {
                return EDoc2WebCode.OK;
            }
            var old = FinishedVersions(fileId)
                .Where(v => minor ? v.FileSubVerNum > 0 : v.FileSubVerNum == 0)
                .GroupBy(v => minor ? v.FileVerNum : 0)
                .SelectMany(g => g.Skip(keep))
                .Where(v => v.FileVerId != file.FileCurVerId);
            DeleteVersions(_instance.DataProviderManager.DmsFileDataProvider.SelectByPrimaryKeys(fileId), old.ToList());
            return EDoc2WebCode.OK;
        }

        /// <summary>
        /// Deletes versions and their content; when the current one goes, the newest left becomes current.
        /// </summary>
        private void DeleteVersions(DmsFileDataEntity file, IEnumerable<DmsFileVerDataEntity> fileVers)
        {
            IFileAgent fileAgent = FileAgentBase.Create(FA.FAInstance, _instance);
            foreach (DmsFileVerDataEntity fileVer in fileVers)
            {
                _instance.FDFSManagement.GetFileStorageInfo(fileVer.FileVerId, out IList<FDFS.EDoc2FileStorageInfo> storages);
                foreach (FDFS.EDoc2FileStorageInfo storage in storages)
                {
                    fileAgent.DeleteFileAsync(storage.StorageId, storage.StoragePath).Wait();
                }
                _instance.DataProviderManager.DmsFileVerDataProvider.Delete(fileVer);
            }
            DmsFileVerDataEntity newest = FinishedVersions(file.FileId).First();
            if (_instance.DataProviderManager.DmsFileVerDataProvider.SelectByPrimaryKeys(file.FileCurVerId) == null)
            {
                SetCurrentVersion(file, newest);
            }
            if (_instance.DataProviderManager.DmsFileVerDataProvider.SelectByPrimaryKeys(file.FileLastVerId) == null)
            {
                file = _instance.DataProviderManager.DmsFileDataProvider.SelectByPrimaryKeys(file.FileId);
                file.FileLastVerId = newest.FileVerId;
                _instance.DataProviderManager.DmsFileDataProvider.Update(file);
            }
        }

        private void SetCurrentVersion(DmsFileDataEntity file, DmsFileVerDataEntity fileVer)
        {
            long previousSize = file.FileCurSize;
            file.FileCurVerId = fileVer.FileVerId;
            file.FileCurSize = fileVer.FileVerSize;
            file.FileModifyTime = DateTime.Now;
            _instance.DataProviderManager.DmsFileDataProvider.Update(file);
            _instance.DataProviderManager.DmsFolderDataProvider.UpdateBYHQL(
                "update DmsFolderDataEntity set FolderSize = FolderSize + :size where FolderId = :folderId",
                new System.Collections.Hashtable { { "size", fileVer.FileVerSize - previousSize }, { "folderId", file.ParentFolderId } });
        }

        /// <summary>
        /// The signed-in user's file (not deleted, not uploading) and its finished version.
        /// </summary>
        private int CheckFileVersion(string token, int fileVerId, int fileId, out DmsFileDataEntity file, out DmsFileVerDataEntity fileVer)
        {
            file = null;
            fileVer = null;
            int result = _instance.DocumentManagement.GetFileById(token, fileId, out IEDoc2File found);
            if (result != EDoc2WebCode.OK)
            {
                return result;
            }
            file = _instance.DataProviderManager.DmsFileDataProvider.SelectByPrimaryKeys(fileId);
            fileVer = _instance.DataProviderManager.DmsFileVerDataProvider.SelectByPrimaryKeys(fileVerId);
            if (fileVer == null || fileVer.FileId != fileId || fileVer.FileVerState != (int)EDoc2FileStatus.Normal)
            {
                return EDoc2WebCode.DS_FileVersionNotFoundById;
            }
            return EDoc2WebCode.OK;
        }

        private List<DmsFileVerDataEntity> FinishedVersions(int fileId)
        {
            return _instance.DataProviderManager.DmsFileVerDataProvider.Query(v => v.FileId == fileId && v.FileVerState == (int)EDoc2FileStatus.Normal)
                .OrderByDescending(v => v.FileVerNum).ThenByDescending(v => v.FileSubVerNum).ToList();
        }
    }
}
