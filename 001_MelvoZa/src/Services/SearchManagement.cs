using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using MelvoZa.Api;
using MelvoZa.Common;
using MelvoZa.Data.DataEntities;
using MelvoZa.Document;
using MelvoZa.FDFS;
using MelvoZa.FileAgent;
using MelvoZa.Package.ElasticSearch;
using MelvoZa.RuleStorageService;

namespace MelvoZa.Services
{
    /// <summary>
    /// Indexing of files and folders in the search server's indexes "file" and "folder", and their searches.
    /// </summary>
    public partial class SearchManagement : EDoc2ServiceBase, ISearchManagement, IBaseManagement
    {
        /// <summary>
        /// The extensions of the files whose text is indexed as their content.
        /// </summary>
        private static readonly string[] TextExtensions = { ".txt", ".text", ".log", ".csv", ".md", ".xml", ".json", ".htm", ".html" };

        /// <summary>
        /// Indexes the folder (its record); Unsuccessful when the search server doesn't take it.
        /// </summary>
        public int IndexFolder(IEDoc2Folder folder)
        {
            return Index("folder", folder, f => f.FolderId.ToString());
        }

        /// <summary>
        /// Indexes the file: its record and, for a text file, the text of its current version.
        /// </summary>
        public int IndexFile(int fileId)
        {
            DmsFileDataEntity file = _instance.DataProviderManager.DmsFileDataProvider.SelectByPrimaryKeys(fileId);
            if (file == null)
            {
                return (int)EDocErrorCode.Unsuccessful;
            }
            var data = new FileData
            {
                FileId = file.FileId,
                FileName = file.FileName,
                FileExtName = file.FileExtName,
                FilePath = file.FilePath,
                ParentFolderId = file.ParentFolderId,
                FileSize = file.FileCurSize,
                FileRemark = file.FileRemark,
                FileCreateTime = file.FileCreateTime,
                FileCreateOperator = file.FileCreateOperator,
                FileModifyTime = file.FileModifyTime,
                IsDeleted = file.IsDeleted,
                FileContent = TextExtensions.Contains((file.FileExtName ?? "").ToLowerInvariant()) ? ReadText(file.FileCurVerId) : null
            };
            return Index("file", data, f => f.FileId.ToString());
        }

        /// <summary>
        /// The folders that the query (Lucene syntax over the folder index's fields) finds, a page of them
        /// (pageIndex from 0), as they are now; deleted ones are left out.
        /// </summary>
        public int FolderSearch(string fieldSearch, int pageIndex, int pageSize, ref long totalRecords, ref IList<IEDoc2Folder> folderList)
        {
            var found = ESClientProvider.GetESSearchClient().SearchByQueryString<IEDoc2Folder>("folder", fieldSearch, pageIndex * pageSize, pageSize, out totalRecords);
            folderList = new List<IEDoc2Folder>();
            foreach (IEDoc2Folder hit in found)
            {
                if (_instance.DocumentManagement.GetFolderById(hit.FolderId, out IEDoc2Folder folder) == (int)EDocErrorCode.Success && folder != null && !folder.IsDeleted)
                {
                    folderList.Add(folder);
                }
            }
            return (int)EDocErrorCode.Success;
        }

        /// <summary>
        /// The files that the query (Lucene syntax over the file index's fields) finds, a page of them (pageNum from 1);
        /// those deleted since they were indexed are left out.
        /// </summary>
        public int FileSearch(string searchString, int pageNum, int pageSize, ref long dataTotal, ref IList<FileData> fileDatas)
        {
            fileDatas = ESClientProvider.GetESSearchClient().SearchByQueryString<FileData>("file", searchString, Math.Max(pageNum - 1, 0) * pageSize, pageSize, out dataTotal)
                .Where(f => _instance.DataProviderManager.DmsFileDataProvider.SelectByPrimaryKeys(f.FileId) is DmsFileDataEntity file && !file.IsDeleted).ToList();
            return (int)EDocErrorCode.Success;
        }

        /// <summary>
        /// Runs the search request (JSON, with its aggregations) over the index; returnMesg is the server's answer.
        /// </summary>
        public int IndexAggsSearch(string index, string json, ref string returnMesg)
        {
            returnMesg = ESClientProvider.GetESSearchClient().Search(index, json);
            return returnMesg == null ? (int)EDocErrorCode.Unsuccessful : (int)EDocErrorCode.Success;
        }

        internal static int Index<T>(string index, T document, Func<T, string> getId) where T : class
        {
            try
            {
                if (ESClientProvider.GetESSearchClient().Index(index, document, getId, true) != null)
                {
                    return (int)EDocErrorCode.Success;
                }
            }
            catch (Exception ex)
            {
                MelvoZa.Package.Log.LogManager.Error($"Index {index} {getId(document)}: {ex}");
            }
            return (int)EDocErrorCode.Unsuccessful;
        }

        /// <summary>
        /// The text of the version's stored content (UTF-8), or null when it isn't stored.
        /// </summary>
        private string ReadText(int fileVerId)
        {
            _instance.FDFSManagement.GetFileStorageInfo(fileVerId, out IList<EDoc2FileStorageInfo> storages);
            EDoc2FileStorageInfo storage = storages?.FirstOrDefault();
            if (storage == null)
            {
                return null;
            }
            using (Stream input = FileAgentBase.Create(FA.FAInstance, _instance).OpenReadAsync(storage.StorageId, storage.StoragePath).Result)
            using (var reader = new StreamReader(input, Encoding.UTF8, true))
            {
                return reader.ReadToEnd();
            }
        }
    }
}
