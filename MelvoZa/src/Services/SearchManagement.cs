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
using MelvoZa.Search;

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
        internal static readonly string[] TextExtensions = { ".txt", ".text", ".log", ".csv", ".md", ".xml", ".json", ".htm", ".html" };

        /// <summary>
        /// Indexes the folder (its record, with its name as the suggestions read it) and keeps its index state; Unsuccessful when the search server doesn't take it.
        /// </summary>
        public int IndexFolder(IEDoc2Folder folder)
        {
            FolderData data = Newtonsoft.Json.Linq.JObject.FromObject(folder).ToObject<FolderData>();
            data.Suggest = folder.FolderName;
            int result = Index("folder", data, f => f.FolderId.ToString());
            SetIndexState(_instance, FolderObject, folder.FolderId, result == (int)EDocErrorCode.Success ? EFileIndexState.Normal : EFileIndexState.Failed, "folder");
            return result;
        }

        /// <summary>
        /// Indexes the file: its record and, for a text file, the text of its current version; keeps the index states
        /// of its record and its content.
        /// </summary>
        public int IndexFile(int fileId)
        {
            FileData data = null;
            _instance.DocumentManagement.GetFileById(out data, fileId);
            if (data == null)
            {
                return (int)EDocErrorCode.Unsuccessful;
            }
            int result = Index("file", data, f => f.FileId.ToString());
            EFileIndexState state = result == (int)EDocErrorCode.Success ? EFileIndexState.Normal : EFileIndexState.Failed;
            SetIndexState(_instance, FileObject, fileId, state, "file");
            SetIndexState(_instance, ContentObject, fileId, FileContent.FileContentUtil.CheckFileType(data.FileExtName, data.FileSize) ? state : EFileIndexState.NotSupport, "file");
            return result;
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
        /// those deleted since they were indexed, or in a folder deleted since, are left out.
        /// </summary>
        public int FileSearch(string searchString, int pageNum, int pageSize, ref long dataTotal, ref IList<FileData> fileDatas)
        {
            fileDatas = ESClientProvider.GetESSearchClient().SearchByQueryString<FileData>("file", searchString, Math.Max(pageNum - 1, 0) * pageSize, pageSize, out dataTotal)
                .Where(f => _instance.DataProviderManager.DmsFileDataProvider.SelectByPrimaryKeys(f.FileId) is DmsFileDataEntity file && !file.IsDeleted && !InDeletedFolder(file)).ToList();
            return (int)EDocErrorCode.Success;
        }

        /// <summary>
        /// Whether a folder on the file's path is in the recycle bin.
        /// </summary>
        private bool InDeletedFolder(DmsFileDataEntity file)
        {
            int[] folderIds = (file.FilePath ?? string.Empty).Split(new[] { '\\' }, StringSplitOptions.RemoveEmptyEntries).Select(int.Parse).ToArray();
            return _instance.DataProviderManager.DmsFolderDataProvider.QueryCount(f => folderIds.Contains(f.FolderId) && f.IsDeleted) > 0;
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
    }
}
