using System;
using System.Collections.Generic;
using System.Linq;
using MelvoZa.Common;
using MelvoZa.Data;
using MelvoZa.Data.DataEntities;
using MelvoZa.Document;
using MelvoZa.Message;
using MelvoZa.Search;
using NHibernate;

namespace MelvoZa.Services
{
    /// <summary>
    /// The index states of files (ObjectType 1), file contents (2) and folders (3), kept in table DmsIndex, and their
    /// repair: a failed or waiting object is indexed again; the state of an index site's cores. Only current versions
    /// are indexed, so no version is listed.
    /// </summary>
    public partial class SearchManagement
    {
        internal const int FileObject = 1;
        internal const int ContentObject = 2;
        internal const int FolderObject = 3;

        /// <summary>
        /// Listens to the messages that ask for a file's content to be indexed again.
        /// </summary>
        public override void Initialize(IEDoc2Instance instance)
        {
            base.Initialize(instance);
            EDoc2Application.UniqueApplication.EDoc2InstanceMessage += message =>
            {
                if (message.Instance == _instance && message.MessageData is RestoreOperationMessage restore
                    && (message.MessageType == (int)EOperateType.BATCH_INDEX_FILE_BEFORE || message.MessageType == (int)EOperateType.RESTORE_ERMS_FILE_INDEX))
                {
                    IndexFile(restore.FileId);
                }
            };
        }

        public int GetCurIndexFailedFileList(string token, int pageNum, int pageSize, out int totalCount, out List<IEDoc2File> files)
        {
            files = Files(StatePage(FileObject, EFileIndexState.Failed, pageNum, pageSize, out totalCount));
            return (int)EDocErrorCode.Success;
        }

        public int GetCurIndexWaitingFileList(string token, int pageNum, int pageSize, out int totalCount, out List<IEDoc2File> files)
        {
            files = Files(StatePage(FileObject, EFileIndexState.Waiting, pageNum, pageSize, out totalCount));
            return (int)EDocErrorCode.Success;
        }

        /// <summary>
        /// Indexes again every file whose index failed or waits; Unsuccessful when one fails again.
        /// </summary>
        public int ChangeCurIndexAllFile(string token)
        {
            return Repair(FileObject, IndexFile);
        }

        public int ChangeCurIndexFile(string token, int fileId)
        {
            return IndexFile(fileId);
        }

        public int GetVerIndexFailedFileList(string token, int pageNum, int pageSize, out int totalCount, out List<IEDoc2FileVer> fileVers)
        {
            totalCount = 0;
            fileVers = new List<IEDoc2FileVer>();
            return (int)EDocErrorCode.Success;
        }

        public int GetVerIndexWaitingFileList(string token, int pageNum, int pageSize, out int totalCount, out List<IEDoc2FileVer> fileVers)
        {
            return GetVerIndexFailedFileList(token, pageNum, pageSize, out totalCount, out fileVers);
        }

        /// <summary>
        /// Indexes the file's current version again.
        /// </summary>
        public int ChangeVerIndexFile(string token, int fileId)
        {
            return IndexFile(fileId);
        }

        public int ChangeVerIndexAllFile(string token)
        {
            return (int)EDocErrorCode.Success;
        }

        public int GetIndexFailedFolderList(string token, int pageNum, int pageSize, out int totalCount, out List<IEDoc2Folder> folders)
        {
            folders = Folders(StatePage(FolderObject, EFileIndexState.Failed, pageNum, pageSize, out totalCount));
            return (int)EDocErrorCode.Success;
        }

        public int GetIndexWaitingFolderList(string token, int pageNum, int pageSize, out int totalCount, out List<IEDoc2Folder> folders)
        {
            folders = Folders(StatePage(FolderObject, EFileIndexState.Waiting, pageNum, pageSize, out totalCount));
            return (int)EDocErrorCode.Success;
        }

        public int GetCurIndexFailedFolderList(string token, int pageNum, int pageSize, out int totalCount, out List<IEDoc2Folder> folders)
        {
            return GetIndexFailedFolderList(token, pageNum, pageSize, out totalCount, out folders);
        }

        public int GetCurIndexWaitingFolderList(string token, int pageNum, int pageSize, out int totalCount, out List<IEDoc2Folder> folders)
        {
            return GetIndexWaitingFolderList(token, pageNum, pageSize, out totalCount, out folders);
        }

        /// <summary>
        /// Indexes the folder again; Unsuccessful when there is no such folder or the search server doesn't take it.
        /// </summary>
        public int ChangeFolderIndex(string token, int folderId)
        {
            _instance.DocumentManagement.GetFolderById(folderId, out IEDoc2Folder folder);
            return folder == null ? (int)EDocErrorCode.Unsuccessful : IndexFolder(folder);
        }

        public int ChangeCurIndexFolder(string token, int folderId)
        {
            return ChangeFolderIndex(token, folderId);
        }

        public int ChangeCurIndexAllFolder(string token)
        {
            return Repair(FolderObject, id => ChangeFolderIndex(token, id));
        }

        public int GetFailedFileCount() => Count(FileObject, EFileIndexState.Failed);

        public int GetIndexNormalCount() => Count(FileObject, EFileIndexState.Normal);

        public int GetWaitingFileCount() => Count(FileObject, EFileIndexState.Waiting);

        public int GetFailedFolderCount() => Count(FolderObject, EFileIndexState.Failed);

        public int GetIndexNormalFolderCount() => Count(FolderObject, EFileIndexState.Normal);

        public int GetWaitingFolderCount() => Count(FolderObject, EFileIndexState.Waiting);

        public int GetFailedFileContentCount() => Count(ContentObject, EFileIndexState.Failed);

        public int GetIndexNormalFileContentCount() => Count(ContentObject, EFileIndexState.Normal);

        public int GetWaitingFileContentCount() => Count(ContentObject, EFileIndexState.Waiting);

        public int GetIndexFileList(int topN, int indexState, ref List<EDoc2IndexInfo> data) => Top(FileObject, topN, indexState, out data);

        public int GetIndexFileContentList(int topN, int indexState, ref List<EDoc2IndexInfo> data) => Top(ContentObject, topN, indexState, out data);

        public int GetIndexFolderList(int topN, int indexState, ref List<EDoc2IndexInfo> data) => Top(FolderObject, topN, indexState, out data);

        public int InsertIndexFile(int objectId, int indexState, int indexSite, string indexStoreName, int indexCount) => Insert(FileObject, objectId, indexState, indexSite, indexStoreName, indexCount);

        public int InsertIndexContentFile(int objectId, int indexState, int indexSite, string indexStoreName, int indexCount) => Insert(ContentObject, objectId, indexState, indexSite, indexStoreName, indexCount);

        public int InsertIndexFolder(int objectId, int indexState, int indexSite, string indexStoreName, int indexCount) => Insert(FolderObject, objectId, indexState, indexSite, indexStoreName, indexCount);

        /// <summary>
        /// Sets the state of the objects (comma-separated ids) of the type, and their site, store and count where
        /// given (a site of 0, an empty store or a count below 0 keeps the one kept); an object with no state gets one.
        /// </summary>
        public int UpdateIndex(string objectIds, int objType, int indexState, int indexSite, string indexStoreName, int indexCount)
        {
            foreach (int objectId in Ids(objectIds))
            {
                DmsIndexDataEntity entry = Entry(objType, objectId) ?? new DmsIndexDataEntity { ObjectType = objType, ObjectId = objectId };
                entry.IndexState = indexState;
                entry.IndexSite = indexSite != 0 ? indexSite : entry.IndexSite;
                entry.IndexStorename = string.IsNullOrEmpty(indexStoreName) ? entry.IndexStorename : indexStoreName;
                entry.IndexCount = indexCount >= 0 ? indexCount : entry.IndexCount;
                entry.IndexDateTime = DateTime.Now;
                Save(_instance, entry);
            }
            return (int)EDocErrorCode.Success;
        }

        public int DeleteIndexFile(int objectId) => DeleteIndex(objectId.ToString(), FileObject);

        public int DeleteIndexContentFile(int objectId) => DeleteIndex(objectId.ToString(), ContentObject);

        public int DeleteIndexFolder(int objectId) => DeleteIndex(objectId.ToString(), FolderObject);

        /// <summary>
        /// Forgets the index states of the objects (comma-separated ids) of the type.
        /// </summary>
        public int DeleteIndex(string objectIds, int objType)
        {
            foreach (int objectId in Ids(objectIds))
            {
                DmsIndexDataEntity entry = Entry(objType, objectId);
                if (entry != null)
                {
                    _instance.DataProviderManager.DmsIndexDataProvider.Delete(entry);
                }
            }
            return (int)EDocErrorCode.Success;
        }

        public int ChangeIndexCoreState(string token, int coreId, int coreState)
        {
            DmsIndexCoreDataEntity core = _instance.DataProviderManager.DmsIndexCoreDataProvider.SelectByPrimaryKeys(coreId);
            if (core == null)
            {
                return (int)EDocErrorCode.Unsuccessful;
            }
            core.CoreState = coreState;
            _instance.DataProviderManager.DmsIndexCoreDataProvider.Update(core);
            return (int)EDocErrorCode.Success;
        }

        public int GetIndexCoreByCoreId(string token, int coreId, out IEDoc2IndexCore indexCore)
        {
            DmsIndexCoreDataEntity core = _instance.DataProviderManager.DmsIndexCoreDataProvider.SelectByPrimaryKeys(coreId);
            indexCore = core == null ? null : new IEDoc2IndexCore { CoreId = core.CoreId, CoreName = core.CoreName, CoreState = core.CoreState, CoreMaxCount = core.CoreMaxCount, SiteId = core.SiteId };
            return indexCore == null ? (int)EDocErrorCode.Unsuccessful : (int)EDocErrorCode.Success;
        }

        /// <summary>
        /// Keeps the object's index state now (one more indexing, on site 1, in the store named when one is given).
        /// </summary>
        internal static int SetIndexState(IEDoc2Instance instance, int objType, int objectId, EFileIndexState state, string storeName)
        {
            var provider = instance.DataProviderManager.DmsIndexDataProvider;
            DmsIndexDataEntity entry = provider.SelectFirstOrDefault(e => e.ObjectType == objType && e.ObjectId == objectId)
                ?? new DmsIndexDataEntity { ObjectType = objType, ObjectId = objectId, IndexSite = 1 };
            entry.IndexState = (int)state;
            entry.IndexStorename = storeName ?? entry.IndexStorename;
            entry.IndexCount++;
            entry.IndexDateTime = DateTime.Now;
            Save(instance, entry);
            return (int)EDocErrorCode.Success;
        }

        private int Insert(int objType, int objectId, int indexState, int indexSite, string indexStoreName, int indexCount)
        {
            if (Entry(objType, objectId) != null)
            {
                return (int)EDocErrorCode.Unsuccessful;
            }
            Save(_instance, new DmsIndexDataEntity { ObjectType = objType, ObjectId = objectId, IndexState = indexState, IndexSite = indexSite, IndexStorename = indexStoreName, IndexCount = indexCount, IndexDateTime = DateTime.Now });
            return (int)EDocErrorCode.Success;
        }

        private static void Save(IEDoc2Instance instance, DmsIndexDataEntity entry)
        {
            if (entry.Id == 0)
            {
                instance.DataProviderManager.DmsIndexDataProvider.Insert(entry);
            }
            else
            {
                instance.DataProviderManager.DmsIndexDataProvider.Update(entry);
            }
        }

        private DmsIndexDataEntity Entry(int objType, int objectId)
        {
            return _instance.DataProviderManager.DmsIndexDataProvider.SelectFirstOrDefault(e => e.ObjectType == objType && e.ObjectId == objectId);
        }

        private int Count(int objType, EFileIndexState state)
        {
            return _instance.DataProviderManager.DmsIndexDataProvider.QueryCount(e => e.ObjectType == objType && e.IndexState == (int)state);
        }

        /// <summary>
        /// The topN entries of the type in the state, the latest indexed first.
        /// </summary>
        private int Top(int objType, int topN, int indexState, out List<EDoc2IndexInfo> data)
        {
            data = _instance.DataProviderManager.DmsIndexDataProvider.Query(e => e.ObjectType == objType && e.IndexState == indexState)
                .OrderByDescending(e => e.IndexDateTime).Take(topN).ToList<EDoc2IndexInfo>();
            return (int)EDocErrorCode.Success;
        }

        /// <summary>
        /// A page (from 1) of the ids of the objects of the type in the state, the latest indexed first.
        /// </summary>
        private List<int> StatePage(int objType, EFileIndexState state, int pageNum, int pageSize, out int totalCount)
        {
            using (ISession session = SessionManager.OpenSession())
            {
                IQueryable<DmsIndexDataEntity> query = session.Query<DmsIndexDataEntity>().Where(e => e.ObjectType == objType && e.IndexState == (int)state);
                totalCount = query.Count();
                return query.OrderByDescending(e => e.IndexDateTime).Skip((Math.Max(pageNum, 1) - 1) * pageSize).Take(pageSize).Select(e => e.ObjectId).ToList();
            }
        }

        /// <summary>
        /// Runs the indexing on every object of the type whose index failed or waits.
        /// </summary>
        private int Repair(int objType, Func<int, int> index)
        {
            List<int> ids = _instance.DataProviderManager.DmsIndexDataProvider
                .Query(e => e.ObjectType == objType && (e.IndexState == (int)EFileIndexState.Failed || e.IndexState == (int)EFileIndexState.Waiting)).Select(e => e.ObjectId).ToList();
            return ids.Select(index).ToList().Any(r => r != (int)EDocErrorCode.Success) ? (int)EDocErrorCode.Unsuccessful : (int)EDocErrorCode.Success;
        }

        private List<IEDoc2File> Files(List<int> ids)
        {
            var files = new List<IEDoc2File>();
            foreach (int id in ids)
            {
                _instance.DocumentManagement.GetFileById(id, out IEDoc2File file);
                if (file != null)
                {
                    files.Add(file);
                }
            }
            return files;
        }

        private List<IEDoc2Folder> Folders(List<int> ids)
        {
            var folders = new List<IEDoc2Folder>();
            foreach (int id in ids)
            {
                _instance.DocumentManagement.GetFolderById(id, out IEDoc2Folder folder);
                if (folder != null)
                {
                    folders.Add(folder);
                }
            }
            return folders;
        }

        private static IEnumerable<int> Ids(string objectIds)
        {
            return (objectIds ?? string.Empty).Split(',').Select(s => int.TryParse(s, out int id) ? id : 0).Where(id => id != 0);
        }
    }
}
