using System.Collections.Generic;
using System.Linq;
using MelvoZa.Common;
using MelvoZa.Data.DataEntities;
using MelvoZa.Document;
using MelvoZa.FileConflict;
using MelvoZa.Website;

namespace MelvoZa.Services
{
    /// <summary>
    /// File conflicts (table DmsFileConflict). Resolving one ends every record of its conflict file.
    /// </summary>
    public class EDoc2FileConflictManagement : EDoc2ServiceBase, IEDoc2FileConflictManagement, IBaseManagement
    {
        public int CreateFileConflict(IEDoc2FileConflict fileConflict, out int newConflictId)
        {
            newConflictId = (int)_instance.DataProviderManager.DmsFileConflictDataProvider.Insert(new DmsFileConflictDataEntity
            {
                UserId = fileConflict.UserId,
                OriginalFileId = fileConflict.OriginalFileId,
                OriginalFileVerId = fileConflict.OriginalFileVerId,
                ClientIP = fileConflict.ClientIP,
                ClientType = (int)fileConflict.ClientType,
                MacAddress = fileConflict.MacAddress,
                ConflictFileId = fileConflict.ConflictFileId,
                ConflictType = (int)fileConflict.ConflictType,
                ConflictCreateTime = fileConflict.ConflictCreateTime
            });
            return EDoc2WebCode.OK;
        }

        /// <summary>
        /// A page (from 1) of the user's conflicts, the newest first, and how many there are.
        /// </summary>
        public List<Dictionary<string, object>> GetConflictPageListByUserId(int userId, int pageIndex, int pageSize, out int totalCount)
        {
            List<DmsFileConflictDataEntity> conflicts = Conflicts(c => c.UserId == userId);
            totalCount = conflicts.Count;
            return conflicts.Skip((System.Math.Max(1, pageIndex) - 1) * pageSize).Take(pageSize).Select(ToDictionary).ToList();
        }

        public List<Dictionary<string, object>> GetConflictListByUserId(int userId)
        {
            return Conflicts(c => c.UserId == userId).Select(ToDictionary).ToList();
        }

        public int GetConflictCountByUserIdFileId(int userId, int originalFileId, out int dataCount)
        {
            dataCount = _instance.DataProviderManager.DmsFileConflictDataProvider.QueryCount(c => c.UserId == userId && c.OriginalFileId == originalFileId);
            return EDoc2WebCode.OK;
        }

        public List<Dictionary<string, object>> GetConflictListByUserIdFileId(int userId, int originalFileId)
        {
            return Conflicts(c => c.UserId == userId && c.OriginalFileId == originalFileId).Select(ToDictionary).ToList();
        }

        /// <summary>
        /// Saves the conflict file's content as a new major version of the original file, then deletes the
        /// conflict file into the recycle bin and ends its conflicts.
        /// </summary>
        public int UpgradeFileByConflictFile(string token, int conflictId, out IEDoc2File originalFile)
        {
            originalFile = null;
            int result = ConflictFiles(token, conflictId, out DmsFileConflictDataEntity conflict, out IEDoc2File conflictFile);
            if (result == EDoc2WebCode.OK)
            {
                result = _instance.DocumentManagement.GetFileById(token, conflict.OriginalFileId, out originalFile);
            }
            if (result == EDoc2WebCode.OK)
            {
                _instance.DocumentManagement.GetFileVerById(conflictFile.FileCurVerId, out IEDoc2FileVer content);
                result = ((EDoc2FileManagement)_instance.EDoc2FileManagement).CopyToNewVersion(token, originalFile, content, EdocFileVerUpdateStrategy.UpdateMajorFileVersion);
            }
            if (result == EDoc2WebCode.OK)
            {
                _instance.DocumentManagement.GetFileById(conflict.OriginalFileId, out originalFile);
                result = DeleteConflictFile(token, conflict);
            }
            return result;
        }

        /// <summary>
        /// Keeps the conflict file as a copy (moved into the target folder, when one is given) and ends its conflicts.
        /// </summary>
        public int GenerateCopyByConflictFile(string token, int conflictId, int targetFolderId)
        {
            int result = ConflictFiles(token, conflictId, out DmsFileConflictDataEntity conflict, out IEDoc2File conflictFile);
            if (result == EDoc2WebCode.OK && targetFolderId > 0)
            {
                result = _instance.DocumentManagement.MoveAsync(token, null, new[] { conflict.ConflictFileId }, targetFolderId, false, out string taskId);
            }
            if (result == EDoc2WebCode.OK)
            {
                EndConflicts(conflict.ConflictFileId);
            }
            return result;
        }

        /// <summary>
        /// Discards the conflict file: it goes to the recycle bin and its conflicts end.
        /// </summary>
        public int DeleteConflictFileToRecycleBin(string token, int conflictId)
        {
            int result = ConflictFiles(token, conflictId, out DmsFileConflictDataEntity conflict, out IEDoc2File conflictFile);
            return result == EDoc2WebCode.OK ? DeleteConflictFile(token, conflict) : result;
        }

        private int ConflictFiles(string token, int conflictId, out DmsFileConflictDataEntity conflict, out IEDoc2File conflictFile)
        {
            conflictFile = null;
            conflict = _instance.DataProviderManager.DmsFileConflictDataProvider.SelectByPrimaryKeys(conflictId);
            return conflict == null ? EDoc2WebCode.DS_FileNotFound : _instance.DocumentManagement.GetFileById(token, conflict.ConflictFileId, out conflictFile);
        }

        private int DeleteConflictFile(string token, DmsFileConflictDataEntity conflict)
        {
            int result = _instance.DocumentManagement.DeleteFile(token, conflict.ConflictFileId, true, string.Empty, string.Empty);
            if (result == EDoc2WebCode.OK)
            {
                EndConflicts(conflict.ConflictFileId);
            }
            return result;
        }

        private void EndConflicts(int conflictFileId)
        {
            foreach (DmsFileConflictDataEntity conflict in _instance.DataProviderManager.DmsFileConflictDataProvider.Query(c => c.ConflictFileId == conflictFileId))
            {
                _instance.DataProviderManager.DmsFileConflictDataProvider.Delete(conflict);
            }
        }

        private List<DmsFileConflictDataEntity> Conflicts(System.Linq.Expressions.Expression<System.Func<DmsFileConflictDataEntity, bool>> which)
        {
            return _instance.DataProviderManager.DmsFileConflictDataProvider.Query(which).OrderByDescending(c => c.ConflictId).ToList();
        }

        /// <summary>
        /// The conflict with the names of its files; OriginalFileNamePath is the original's folder names and name.
        /// </summary>
        private Dictionary<string, object> ToDictionary(DmsFileConflictDataEntity conflict)
        {
            _instance.DocumentManagement.GetFileById(conflict.OriginalFileId, out IEDoc2File original);
            _instance.DocumentManagement.GetFileById(conflict.ConflictFileId, out IEDoc2File conflictFile);
            string namePath = null;
            if (original != null)
            {
                _instance.EDoc2FolderManagement.GetFolderNamePath(original.FilePath, out namePath);
            }
            return new Dictionary<string, object>
            {
                ["ConflictId"] = conflict.ConflictId,
                ["UserId"] = conflict.UserId,
                ["OriginalFileId"] = conflict.OriginalFileId,
                ["OriginalFileVerId"] = conflict.OriginalFileVerId,
                ["OriginalFileName"] = original?.FileName,
                ["OriginalFileNamePath"] = original == null ? null : namePath + "\\" + original.FileName,
                ["ConflictFileId"] = conflict.ConflictFileId,
                ["ConflictFileName"] = conflictFile?.FileName,
                ["ClientIP"] = conflict.ClientIP,
                ["ClientType"] = conflict.ClientType,
                ["MacAddress"] = conflict.MacAddress,
                ["ConflictType"] = conflict.ConflictType,
                ["ConflictCreateTime"] = conflict.ConflictCreateTime
            };
        }
    }
}
