using System;
using System.Collections.Generic;
using System.Linq;
using MelvoZa.Common;
using MelvoZa.Data.DataEntities;
using MelvoZa.Document;

namespace MelvoZa.Services
{
    /// <summary>
    /// The isolation area: the scan engines' results of file versions (table DmsFileAntivirus); a file that did not pass
    /// is isolated (hidden from its folder, state Isolated) until it is restored or deleted.
    /// </summary>
    public interface IFileIsolatedManagement
    {
        int CheckAntivirusIsExecuted(int[] fileVerIds, ref string executedFileVerIds);

        int PostAntivirusResult(IEnumerable<AntivirusResult> results);

        int GetPagedIsolatedFiles(string token, bool isUserGroup, int pageNumber, int pageSize, string sortField, bool desc, List<int> userIds, DateTime uploadTimeStart, DateTime uploadTimeEnd, string fileName, ref int pageCount, ref int totalCount, ref List<Dictionary<string, object>> files);

        int RestoreIsolatedFiles(string token, int fileId);

        int DeleteIsolatedFiles(string token, int fileId);

        int GetFileVerAntivirusDetailsByFileId(int fileId, string lang, out List<Dictionary<string, object>> details);
    }

    public class FileIsolatedManagement : EDoc2ServiceBase, IFileIsolatedManagement, IBaseManagement
    {
        /// <summary>
        /// The versions among fileVerIds that a scan engine has given a result for (comma-separated).
        /// </summary>
        public int CheckAntivirusIsExecuted(int[] fileVerIds, ref string executedFileVerIds)
        {
            List<int> executed = _instance.DataProviderManager.DmsFileAntivirusDataProvider.Query(r => fileVerIds.Contains(r.FileVerId)).Select(r => r.FileVerId).Distinct().ToList();
            executedFileVerIds = string.Join(",", executed);
            return 0;
        }

        /// <summary>
        /// Keeps each result; a file that did not pass (Status 1) is isolated. Unsuccessful when a result names a file
        /// that does not stand.
        /// </summary>
        public int PostAntivirusResult(IEnumerable<AntivirusResult> results)
        {
            var files = _instance.DataProviderManager.DmsFileDataProvider;
            foreach (AntivirusResult result in results)
            {
                DmsFileDataEntity file = files.SelectByPrimaryKeys(result.FileId);
                if (file == null)
                {
                    return (int)EDocErrorCode.Unsuccessful;
                }
                bool isolate = result.Status == 1 && !file.IsDeleted;
                _instance.DataProviderManager.DmsFileAntivirusDataProvider.Insert(new DmsFileAntivirusDataEntity
                {
                    FileId = file.FileId,
                    FileVerId = result.FileVerId == 0 ? file.FileCurVerId : result.FileVerId,
                    FileName = file.FileName,
                    Status = result.Status,
                    Reason = result.Reason,
                    FileCheckTime = result.FileCheckTime == DateTime.MinValue ? DateTime.Now : result.FileCheckTime,
                    FileCreateoperator = file.FileCreateOperator,
                    FileCreatetime = file.FileCreateTime,
                    FileNamepath = string.IsNullOrEmpty(result.FileNamepath) ? NamePathOf(file) : result.FileNamepath,
                    IsIsolated = isolate,
                });
                if (isolate)
                {
                    file.FileState = (int)EDoc2FileStatus.Isolated;
                    file.IsDeleted = true;
                    files.Update(file);
                }
            }
            return 0;
        }

        /// <summary>
        /// A page (pageNumber from 1) of the isolated files, of the users userIds when some are named (none for a
        /// department without users), uploaded between the two times (MinValue for no bound), whose name holds
        /// fileName; sorted by sortField (FileName, FileCreatetime or, by default, FileCheckTime).
        /// </summary>
        public int GetPagedIsolatedFiles(string token, bool isUserGroup, int pageNumber, int pageSize, string sortField, bool desc, List<int> userIds, DateTime uploadTimeStart, DateTime uploadTimeEnd, string fileName, ref int pageCount, ref int totalCount, ref List<Dictionary<string, object>> files)
        {
            IEnumerable<DmsFileAntivirusDataEntity> isolated = _instance.DataProviderManager.DmsFileAntivirusDataProvider.Query(r => r.IsIsolated);
            if (isUserGroup || userIds.Count > 0)
            {
                isolated = isolated.Where(r => userIds.Contains(r.FileCreateoperator));
            }
            isolated = isolated.Where(r => (uploadTimeStart == DateTime.MinValue || r.FileCreatetime >= uploadTimeStart) && (uploadTimeEnd == DateTime.MinValue || r.FileCreatetime <= uploadTimeEnd)
                && (string.IsNullOrEmpty(fileName) || r.FileName.Contains(fileName)));
            Func<DmsFileAntivirusDataEntity, object> key = sortField == "FileName" ? r => r.FileName : sortField == "FileCreatetime" ? r => r.FileCreatetime : (Func<DmsFileAntivirusDataEntity, object>)(r => r.FileCheckTime);
            List<DmsFileAntivirusDataEntity> sorted = (desc ? isolated.OrderByDescending(key) : isolated.OrderBy(key)).ToList();
            totalCount = sorted.Count;
            pageSize = pageSize <= 0 ? Math.Max(totalCount, 1) : pageSize;
            pageCount = (totalCount + pageSize - 1) / pageSize;
            files = sorted.Skip(Math.Max(pageNumber - 1, 0) * pageSize).Take(pageSize).Select(ToDictionary).ToList();
            return 0;
        }

        /// <summary>
        /// Puts the isolated file back into the folder it was uploaded to (Unsuccessful when it is not isolated).
        /// </summary>
        public int RestoreIsolatedFiles(string token, int fileId)
        {
            DmsFileDataEntity file = IsolatedFile(fileId);
            if (file == null)
            {
                return (int)EDocErrorCode.Unsuccessful;
            }
            file.FileState = (int)EDoc2FileStatus.Normal;
            file.IsDeleted = false;
            _instance.DataProviderManager.DmsFileDataProvider.Update(file);
            EndIsolation(fileId);
            return 0;
        }

        /// <summary>
        /// Deletes the isolated file for good (Unsuccessful when it is not isolated); its scan results stay.
        /// </summary>
        public int DeleteIsolatedFiles(string token, int fileId)
        {
            DmsFileDataEntity file = IsolatedFile(fileId);
            if (file == null)
            {
                return (int)EDocErrorCode.Unsuccessful;
            }
            _instance.DataProviderManager.DmsFileDataProvider.Delete(file);
            EndIsolation(fileId);
            return 0;
        }

        public int GetFileVerAntivirusDetailsByFileId(int fileId, string lang, out List<Dictionary<string, object>> details)
        {
            details = _instance.DataProviderManager.DmsFileAntivirusDataProvider.Query(r => r.FileId == fileId).OrderBy(r => r.FileCheckTime).Select(ToDictionary).ToList();
            return 0;
        }

        private DmsFileDataEntity IsolatedFile(int fileId)
        {
            DmsFileDataEntity file = _instance.DataProviderManager.DmsFileDataProvider.SelectByPrimaryKeys(fileId);
            return file != null && file.FileState == (int)EDoc2FileStatus.Isolated ? file : null;
        }

        private void EndIsolation(int fileId)
        {
            foreach (DmsFileAntivirusDataEntity record in _instance.DataProviderManager.DmsFileAntivirusDataProvider.Query(r => r.FileId == fileId && r.IsIsolated))
            {
                record.IsIsolated = false;
                _instance.DataProviderManager.DmsFileAntivirusDataProvider.Update(record);
            }
        }

        /// <summary>
        /// The file's path of names from its top space (PublicRoot, PersonalRoot or Team) down to its name.
        /// </summary>
        private string NamePathOf(DmsFileDataEntity file)
        {
            var names = new List<string> { file.FileName };
            DmsFolderDataEntity folder = _instance.DataProviderManager.DmsFolderDataProvider.SelectByPrimaryKeys(file.ParentFolderId);
            while (folder != null)
            {
                names.Insert(0, folder.FolderId == DocumentManagement.TopPublicFolderId ? "PublicRoot" : folder.FolderId == DocumentManagement.TopPersonalFolderId ? "PersonalRoot" : folder.FolderId == DocumentManagement.TopTeamFolderId ? "Team" : folder.FolderName);
                folder = folder.ParentFolderId == 0 || folder.ParentFolderId == folder.FolderId ? null : _instance.DataProviderManager.DmsFolderDataProvider.SelectByPrimaryKeys(folder.ParentFolderId);
            }
            return string.Join("/", names);
        }

        private static Dictionary<string, object> ToDictionary(DmsFileAntivirusDataEntity record)
        {
            return new Dictionary<string, object>
            {
                ["FileId"] = record.FileId,
                ["FileVerId"] = record.FileVerId,
                ["FileName"] = record.FileName,
                ["FileNamePath"] = record.FileNamepath ?? string.Empty,
                ["Status"] = record.Status,
                ["Reason"] = record.Reason,
                ["FileCheckTime"] = record.FileCheckTime,
                ["FileCreateOperator"] = record.FileCreateoperator,
                ["FileCreateTime"] = record.FileCreatetime,
                ["IsIsolated"] = record.IsIsolated,
            };
        }
    }
}
