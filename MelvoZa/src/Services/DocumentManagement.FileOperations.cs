using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using MelvoZa.Common;
using MelvoZa.Data.DataEntities;
using MelvoZa.Document;
using MelvoZa.Dto.Org;
using MelvoZa.FDFS;
using MelvoZa.FileAgent;
using MelvoZa.PermCtrl.DocPerm;
using MelvoZa.RuleStorageService;

namespace MelvoZa.Services
{
    /// <summary>
    /// The operations on existing files: their columns in the lists, rename, move, copy, delete. A file's path is
    /// its folder's path.
    /// </summary>
    public partial class DocumentManagement
    {
        /// <summary>
        /// The files (uploads not yet finished left out) directly in the folder, as the lists show them.
        /// </summary>
        private List<Dictionary<string, object>> ChildFileDicts(int folderId)
        {
            return ChildFileEntities(folderId).Select(ToFileDict).ToList();
        }

        /// <summary>
        /// The files (uploads not yet finished left out) directly in the folder, by name.
        /// </summary>
        public int GetChildFileList(string token, int folderId, out List<IEDoc2File> childFileList)
        {
            childFileList = null;
            int result = CheckToken(token);
            if (result == (int)EDocErrorCode.Success)
            {
                childFileList = ChildFileEntities(folderId).OrderBy(f => f.FileName).Select(ToFile).ToList();
            }
            return result;
        }

        /// <summary>
        /// One page of the files directly in the folder that the signed-in user may list, of the extensions listed
        /// (",docx,pdf", all for none), sorted by a column of the file (its name when there is no such column).
        /// </summary>
        public int GetChildFileList(string token, int userId, int folderId, string onlyShowFileType, int pageNum, int pageSize, string sortField, bool sortDesc, ref int totalCount, ref List<IEDoc2File> files)
        {
            UserInfoOf(token, out int tokenUserId, out int result);
            if (result == (int)EDocErrorCode.Success)
            {
                IEnumerable<DmsFileDataEntity> listed = ChildFileEntities(folderId).Where(f => (_instance.PermModule.DocPermCalculator.CalculateFilePerm(ToFile(f), tokenUserId) & ListPermission) != 0);
                files = PageOf(listed, onlyShowFileType, pageNum, pageSize, sortField, sortDesc, out totalCount);
            }
            return result;
        }

        /// <summary>
        /// One page of the files whose name holds fileName (or is it, unless likeName), in the folder or, recursive,
        /// under it too, of the extensions listed.
        /// </summary>
        public int ExistsFileForLike(string token, int folderId, string fileName, bool recursive, string onlyShowFileType, bool onlyFiles, int pageSize, int pageNum, ref int totalCount, ref List<IEDoc2File> files, bool likeName, string showFileTypes)
        {
            int result = CheckToken(token);
            DmsFolderDataEntity folder = GetFolderEntity(folderId);
            if (result != (int)EDocErrorCode.Success || folder == null)
            {
                return result == (int)EDocErrorCode.Success ? EDoc2WebCode.DS_FolderNotFound : result;
            }
            string inside = folder.FolderPath + PathSeparator;
            string name = fileName ?? string.Empty;
            IEnumerable<DmsFileDataEntity> found = _instance.DataProviderManager.DmsFileDataProvider
                .Query(f => !f.IsDeleted && f.FileState != (int)EDoc2FileStatus.Uploading)
                .Where(f => f.ParentFolderId == folderId || (recursive && f.FilePath.StartsWith(inside)))
                .Where(f => likeName ? f.FileName.IndexOf(name, StringComparison.OrdinalIgnoreCase) >= 0 : string.Equals(f.FileName, name, StringComparison.OrdinalIgnoreCase));
            files = PageOf(found, showFileTypes, pageNum, pageSize, "FileName", false, out totalCount);
            return result;
        }

        private IEnumerable<DmsFileDataEntity> ChildFileEntities(int folderId)
        {
            return _instance.DataProviderManager.DmsFileDataProvider.Query(f => f.ParentFolderId == folderId && !f.IsDeleted && f.FileState != (int)EDoc2FileStatus.Uploading);
        }

        private List<IEDoc2File> PageOf(IEnumerable<DmsFileDataEntity> files, string fileTypes, int pageNum, int pageSize, string sortField, bool sortDesc, out int totalCount)
        {
            string[] extensions = (fileTypes ?? string.Empty).Split(new[] { ',', ';' }, StringSplitOptions.RemoveEmptyEntries).Select(e => e.Trim().TrimStart('.')).ToArray();
            List<DmsFileDataEntity> shown = files.Where(f => extensions.Length == 0 || extensions.Contains((f.FileExtName ?? string.Empty).TrimStart('.'), StringComparer.OrdinalIgnoreCase)).ToList();
            System.Reflection.PropertyInfo sortBy = typeof(DmsFileDataEntity).GetProperty(sortField ?? string.Empty) ?? typeof(DmsFileDataEntity).GetProperty("FileName");
            shown = (sortDesc ? shown.OrderByDescending(f => sortBy.GetValue(f)) : shown.OrderBy(f => sortBy.GetValue(f))).ToList();
            totalCount = shown.Count;
            IEnumerable<DmsFileDataEntity> page = pageSize > 0 ? shown.Skip((Math.Max(1, pageNum) - 1) * pageSize).Take(pageSize) : shown;
            return page.Select(ToFile).ToList();
        }

        /// <summary>
        /// Renames the file, and sets its remark. The name is refused as an upload's is: empty, with
        /// '\ / : * ? " &lt; &gt; |', or that of another file of its folder. A file another user has checked out is refused (708).
        /// </summary>
        public int RenameFile(string token, int fileId, string newName, string newRemark)
        {
            UserInfo user;
            int result = _instance.OrgnizationManagement.GetCurrentUserInfo(token, out user);
            if (result != (int)EDocErrorCode.Success)
            {
                return EDoc2WebCode.DS_TokenInvalid;
            }
            DmsFileDataEntity file = GetFileEntity(fileId);
            if (file == null)
            {
                return EDoc2WebCode.DS_FileNotFound;
            }
            if (IsCheckedOutByOther(file, user))
            {
                return EDoc2WebCode.DS_FileCheckedOut;
            }
            if (string.IsNullOrWhiteSpace(newName) || newName.IndexOfAny(InvalidNameChars) >= 0)
            {
                return EDoc2WebCode.DS_FileNameFormatError;
            }
            if (FileNamed(file.ParentFolderId, newName.Trim(), fileId) != null)
            {
                return EDoc2WebCode.DS_FileNameIsAlreadyExistsInThisFolder;
            }
            file.FileName = newName.Trim();
            file.FileExtName = Path.GetExtension(file.FileName);
            file.FileRemark = newRemark;
            file.FileModifyTime = DateTime.Now;
            file.FileModifyOperator = user.IdentityId;
            _instance.DataProviderManager.DmsFileDataProvider.Update(file);
            _instance.SearchManagement.IndexFile(fileId);
            return (int)EDocErrorCode.Success;
        }

        /// <summary>
        /// Whether a file of the name is in the folder (or, recursive, in a folder under it): 0 and the file, or 0
        /// and null when there is none.
        /// </summary>
        public int ExistsFile(string token, int folderId, string fileName, bool recursive, out IEDoc2File file)
        {
            file = null;
            int result = CheckToken(token);
            DmsFolderDataEntity folder = GetFolderEntity(folderId);
            if (result != (int)EDocErrorCode.Success || folder == null)
            {
                return result == (int)EDocErrorCode.Success ? EDoc2WebCode.DS_FolderNotFound : result;
            }
            string inside = folder.FolderPath + PathSeparator;
            file = ToFile(_instance.DataProviderManager.DmsFileDataProvider.Query(f => f.FileName == fileName && !f.IsDeleted)
                .FirstOrDefault(f => f.ParentFolderId == folderId || (recursive && f.FilePath.StartsWith(inside))));
            return result;
        }

        /// <summary>
        /// Deletes the file: into the recycle bin (marked deleted, with the time and who did it), or for good with
        /// its versions and their content. Its folder's count and size go down, and the deletion is written to the
        /// operation log. A file another user has checked out is refused (708), and so is a user without the delete
        /// permission on it (DS_AccessDenyed).
        /// </summary>
        public int DeleteFile(string token, int fileId, bool toRecycleBin, string reason, string remark)
        {
            UserInfo user;
            int result = _instance.OrgnizationManagement.GetCurrentUserInfo(token, out user);
            if (result != (int)EDocErrorCode.Success)
            {
                return EDoc2WebCode.DS_TokenInvalid;
            }
            DmsFileDataEntity file = GetFileEntity(fileId);
            if (file == null)
            {
                return EDoc2WebCode.DS_FileNotFound;
            }
            if (IsCheckedOutByOther(file, user))
            {
                return EDoc2WebCode.DS_FileCheckedOut;
            }
            result = CheckPermission(user, (int)DocPermMask.DeleteFolder, new DmsFolderDataEntity[0], new[] { file });
            if (result != (int)EDocErrorCode.Success)
            {
                return result;
            }
            if (toRecycleBin)
            {
                file.IsDeleted = true;
                file.FileDeleteTime = DateTime.Now;
                file.FileDeleteOperator = user.IdentityId;
                file.FileDeleteOperatorName = user.Name;
                _instance.DataProviderManager.DmsFileDataProvider.Update(file);
            }
            else
            {
                foreach (DmsFileVerDataEntity fileVer in _instance.DataProviderManager.DmsFileVerDataProvider.Query(v => v.FileId == fileId))
                {
                    DeleteFileVerWithContent(fileVer);
                }
                _instance.DataProviderManager.DmsFileDataProvider.Delete(file);
            }
            AddToFolder(file.ParentFolderId, -1, -file.FileCurSize);
            _instance.LogManagement.InsertLogOperation(token, MelvoZa.Log.LogOperationType.FileDelete, file.FileId, file.FileName, file.ParentFolderId, GetFolderEntity(file.ParentFolderId)?.FolderName, null);
            return result;
        }

        /// <summary>
        /// Whether another user than this one has the file checked out (locked): that user alone changes it.
        /// </summary>
        private static bool IsCheckedOutByOther(DmsFileDataEntity file, UserInfo user)
        {
            return file.FileState == (int)EDoc2FileStatus.CheckedOut && file.FileCurrentOperatorId != user.IdentityId;
        }

        private int MoveFiles(int[] fileIds, DmsFolderDataEntity target, int operatorId, string operatorName)
        {
            List<DmsFileDataEntity> files = (fileIds ?? new int[0]).Select(GetFileEntity).ToList();
            int result = CheckFileTarget(files, target);
            if (result != (int)EDocErrorCode.Success)
            {
                return result;
            }
            foreach (DmsFileDataEntity file in files.Where(f => f.ParentFolderId != target.FolderId))
            {
                AddToFolder(file.ParentFolderId, -1, -file.FileCurSize);
                file.ParentFolderId = target.FolderId;
                file.FilePath = target.FolderPath;
                file.FileModifyTime = DateTime.Now;
                file.FileModifyOperator = operatorId;
                _instance.DataProviderManager.DmsFileDataProvider.Update(file);
                _instance.SearchManagement.IndexFile(file.FileId);
                AddToFolder(target.FolderId, 1, file.FileCurSize);
            }
            return result;
        }

        /// <summary>
        /// Copies the files into the target folder: each copy is a new file whose first version holds the content
        /// of the file's current version.
        /// </summary>
        private int CopyFiles(int[] fileIds, DmsFolderDataEntity target, UserInfo user)
        {
            List<DmsFileDataEntity> files = (fileIds ?? new int[0]).Select(GetFileEntity).ToList();
            int result = CheckFileTarget(files.Where(f => f == null || f.ParentFolderId != target.FolderId).ToList(), target);
            if (result != (int)EDocErrorCode.Success)
            {
                return result;
            }
            foreach (DmsFileDataEntity file in files)
            {
                DateTime now = DateTime.Now;
                var copy = new DmsFileDataEntity
                {
                    FileName = FileNamed(target.FolderId, file.FileName, 0) == null ? file.FileName : CopyName(target.FolderId, file.FileName),
                    FileExtName = file.FileExtName,
                    FilePath = target.FolderPath,
                    ParentFolderId = target.FolderId,
                    FileState = (int)EDoc2FileStatus.Normal,
                    FileCurSize = file.FileCurSize,
                    FileRemark = file.FileRemark,
                    FileCreateTime = now,
                    FileCreateOperator = user.IdentityId,
                    FileModifyTime = now,
                    FileModifyOperator = user.IdentityId,
                    SecurityLevelId = file.SecurityLevelId,
                    FileType = file.FileType
                };
                copy.FileId = (int)_instance.DataProviderManager.DmsFileDataProvider.Insert(copy);
                DmsFileVerDataEntity source = _instance.DataProviderManager.DmsFileVerDataProvider.SelectByPrimaryKeys(file.FileCurVerId);
                if (source != null)
                {
                    int fileVerId = InsertFileVer(source.RegionId, copy.FileId, copy.FileName, source.FileVerExtName, source.FileVerSize, 1, 0, user.IdentityId);
                    CopyContent(source.FileVerId, fileVerId);
                    DmsFileVerDataEntity fileVer = _instance.DataProviderManager.DmsFileVerDataProvider.SelectByPrimaryKeys(fileVerId);
                    fileVer.FileVerState = (int)EDoc2FileStatus.Normal;
                    _instance.DataProviderManager.DmsFileVerDataProvider.Update(fileVer);
                    copy.FileCurVerId = copy.FileLastVerId = fileVerId;
                    _instance.DataProviderManager.DmsFileDataProvider.Update(copy);
                }
                AddToFolder(target.FolderId, 1, copy.FileCurSize);
                _instance.SearchManagement.IndexFile(copy.FileId);
            }
            return result;
        }

        /// <summary>
        /// Writes the stored content of a version into the same storage for another version.
        /// </summary>
        private void CopyContent(int fileVerId, int targetFileVerId)
        {
            _instance.FDFSManagement.GetFileStorageInfo(fileVerId, out IList<EDoc2FileStorageInfo> storages);
            EDoc2FileStorageInfo storage = storages.FirstOrDefault();
            if (storage == null)
            {
                return;
            }
            IFileAgent fileAgent = FileAgentBase.Create(FA.FAInstance, _instance);
            var target = new FAInput(targetFileVerId, FileStorageType.FILE_DATA, new RuleStorageResult { RegionId = storage.RegionId, StorageId = storage.StorageId }, null);
            using (Stream input = fileAgent.OpenReadAsync(storage.StorageId, storage.StoragePath).Result)
            using (Stream output = fileAgent.OpenWriteAsync(target).Result)
            {
                input.CopyTo(output);
            }
        }

        /// <summary>
        /// Success when every file exists and the target exists and holds no file of the name of one of them.
        /// </summary>
        private int CheckFileTarget(List<DmsFileDataEntity> files, DmsFolderDataEntity target)
        {
            if (files.Any(f => f == null))
            {
                return EDoc2WebCode.DS_FileNotFound;
            }
            if (target == null)
            {
                return (int)EDocErrorCode.InvalidTargetFolder;
            }
            return files.Any(f => f.ParentFolderId != target.FolderId && FileNamed(target.FolderId, f.FileName, f.FileId) != null)
                ? EDoc2WebCode.DS_FileNameIsAlreadyExistsInThisFolder
                : (int)EDocErrorCode.Success;
        }

        private DmsFileDataEntity FileNamed(int folderId, string fileName, int exceptFileId)
        {
            return _instance.DataProviderManager.DmsFileDataProvider.Query(f => f.ParentFolderId == folderId && !f.IsDeleted && f.FileId != exceptFileId)
                .FirstOrDefault(f => string.Equals(f.FileName, fileName, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// The name of a copy of a file into its own folder: "name (2).ext", the first number that is free.
        /// </summary>
        private string CopyName(int folderId, string fileName)
        {
            string name = Path.GetFileNameWithoutExtension(fileName);
            string extension = Path.GetExtension(fileName);
            int number = 2;
            while (FileNamed(folderId, $"{name} ({number}){extension}", 0) != null)
            {
                number++;
            }
            return $"{name} ({number}){extension}";
        }

        /// <summary>
        /// A file's columns as the document lists show them.
        /// </summary>
        private Dictionary<string, object> ToFileDict(DmsFileDataEntity entity)
        {
            IEDoc2File file = ToFile(entity);
            var dict = new Dictionary<string, object>
            {
                { "id", file.FileId },
                { "name", file.FileName },
                { "extName", file.FileExtName },
                { "code", file.FileCurCode },
                { "path", file.FilePath },
                { "parentFolderId", file.ParentFolderId },
                { "fileType", file.FileType },
                { "state", file.FileState },
                { "size", file.FileCurSize },
                { "curSize", file.FileCurSize },
                { "curVerId", file.FileCurVerId },
                { "curVerNumStr", file.FileCurVerNumStr },
                { "lastVerId", file.FileLastVerId },
                { "lastVerNumStr", file.FileLastVerNumStr },
                { "remark", file.FileRemark },
                { "securityLevel", file.SecurityLevelId },
                { "securityLevelId", file.SecurityLevelId },
                { "createTime", file.FileCreateTime },
                { "creatorId", file.FileCreateOperator },
                { "creatorName", file.FileCreateOperatorName },
                { "modifyTime", file.FileModifyTime },
                { "editorId", file.FileModifyOperator },
                { "editorName", file.FileModifyOperatorName },
                { "securityLevelName", file.SecurityLevelName },
                { "currentOperatorId", entity.FileCurrentOperatorId }
            };
            if (file.FileType == (int)EDoc2File.FileTypeEnum.ShortCut)
            {
                GetShortcut(file.FileId, out Dictionary<string, object> shortcut);
                dict["shortcut"] = shortcut["shortcut"];
            }
            return dict;
        }

        /// <summary>
        /// The shortcut that the file (of type 32) stands for: {"shortcut": {entryId, entryType}}, empty entries when
        /// it has none.
        /// </summary>
        public int GetShortcut(int fileId, out Dictionary<string, object> shortCut)
        {
            DmsShortcutDataEntity entity = _instance.DataProviderManager.DmsShortcutDataProvider.SelectByPrimaryKeys(fileId);
            shortCut = new Dictionary<string, object>
            {
                { "shortcut", entity == null ? new Dictionary<string, object>() : new Dictionary<string, object> { { "entryId", entity.ScObjId }, { "entryType", entity.ScObjType } } }
            };
            return entity == null ? (int)EDocErrorCode.Unsuccessful : (int)EDocErrorCode.Success;
        }
    }
}
