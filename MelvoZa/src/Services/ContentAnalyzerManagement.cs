using System;
using System.Collections.Generic;
using System.Linq;
using MelvoZa.Common;
using MelvoZa.Data.DataEntities;
using MelvoZa.Document;

namespace MelvoZa.Services
{
    /// <summary>
    /// The content analyzers of folders (table DmsFolderAnalyzer) and the content-analysis states of files (table
    /// DmsCAnalyzerState): a failed (2) or unconfirmed (3) analysis is set done (1) when it is confirmed.
    /// </summary>
    public class ContentAnalyzerManagement : EDoc2ServiceBase, IContentAnalyzerManagement, IBaseManagement
    {
        private const int Done = 1;
        private const int Failed = 2;
        private const int Unconfirmed = 3;

        public int GetFolderAnalyzerByFolderId(string token, int folderId, out List<EDoc2FolderAnalyzer> analyzers)
        {
            analyzers = _instance.DataProviderManager.DmsFolderAnalyzerDataProvider.Query(a => a.FolderId == folderId).OrderBy(a => a.Id).ToList<EDoc2FolderAnalyzer>();
            return (int)EDocErrorCode.Success;
        }

        /// <summary>
        /// Sets the analyzer on its folder and gives it its id; DS_FolderNotFound when there is no such folder.
        /// </summary>
        public int InsertFolderAnalyzerByAnalyzerId(string token, EDoc2FolderAnalyzer analyzer)
        {
            if (_instance.DocumentManagement.GetFolderById(analyzer.FolderId, out IEDoc2Folder folder) != (int)EDocErrorCode.Success)
            {
                return EDoc2WebCode.DS_FolderNotFound;
            }
            var entity = new DmsFolderAnalyzerDataEntity();
            Copy(analyzer, entity);
            _instance.DataProviderManager.DmsFolderAnalyzerDataProvider.Insert(entity);
            analyzer.Id = entity.Id;
            return (int)EDocErrorCode.Success;
        }

        public int DeleteFolderAnalyzerByAnalyzerId(string token, int analyzerId)
        {
            return _instance.DataProviderManager.DmsFolderAnalyzerDataProvider.DeleteByPrimaryKeys(analyzerId) == 1 ? (int)EDocErrorCode.Success : (int)EDocErrorCode.Unsuccessful;
        }

        /// <summary>
        /// Replaces the folder, title, kind and settings of the analyzer of that id; Unsuccessful when there is none.
        /// </summary>
        public int ChangeFolderAnalyzerByAnalyzerId(string token, EDoc2FolderAnalyzer analyzer)
        {
            DmsFolderAnalyzerDataEntity entity = _instance.DataProviderManager.DmsFolderAnalyzerDataProvider.SelectByPrimaryKeys(analyzer.Id);
            if (entity == null)
            {
                return (int)EDocErrorCode.Unsuccessful;
            }
            Copy(analyzer, entity);
            _instance.DataProviderManager.DmsFolderAnalyzerDataProvider.Update(entity);
            return (int)EDocErrorCode.Success;
        }

        /// <summary>
        /// A page (from 1) of the files (not deleted) whose analysis is in the state.
        /// </summary>
        public int GetCAnalyzerStateList(string token, int state, int pageNum, int pageSize, out int totalCount, out List<IEDoc2File> files)
        {
            var all = new List<IEDoc2File>();
            foreach (var entry in _instance.DataProviderManager.DmsCAnalyzerStateDataProvider.Query(s => s.State == state).OrderBy(s => s.FileId))
            {
                _instance.DocumentManagement.GetFileById(entry.FileId, out IEDoc2File file);
                if (file != null && !file.IsDeleted)
                {
                    all.Add(file);
                }
            }
            totalCount = all.Count;
            files = all.Skip((Math.Max(pageNum, 1) - 1) * pageSize).Take(pageSize).ToList();
            return (int)EDocErrorCode.Success;
        }

        /// <summary>
        /// Confirms the file's failed or unconfirmed analysis; Unsuccessful when it has none.
        /// </summary>
        public int ChangeCAnalyzerState(string token, int fileId)
        {
            DmsCAnalyzerStateDataEntity entry = _instance.DataProviderManager.DmsCAnalyzerStateDataProvider.SelectByPrimaryKeys(fileId);
            if (entry == null || entry.State == Done)
            {
                return (int)EDocErrorCode.Unsuccessful;
            }
            entry.State = Done;
            _instance.DataProviderManager.DmsCAnalyzerStateDataProvider.Update(entry);
            return (int)EDocErrorCode.Success;
        }

        public int ChangeCAnalyzerStateAll(string token)
        {
            foreach (var entry in _instance.DataProviderManager.DmsCAnalyzerStateDataProvider.Query(s => s.State == Failed || s.State == Unconfirmed))
            {
                ChangeCAnalyzerState(token, entry.FileId);
            }
            return (int)EDocErrorCode.Success;
        }

        private static void Copy(EDoc2FolderAnalyzer from, EDoc2FolderAnalyzer to)
        {
            to.FolderId = from.FolderId;
            to.Title = from.Title;
            to.Name = from.Name;
            to.Settings = from.Settings;
        }
    }
}
