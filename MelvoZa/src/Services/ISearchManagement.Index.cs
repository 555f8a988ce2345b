using System.Collections.Generic;
using MelvoZa.Document;
using MelvoZa.Search;

namespace MelvoZa.Services
{
    public partial interface ISearchManagement
    {
        int GetCurIndexFailedFileList(string token, int pageNum, int pageSize, out int totalCount, out List<IEDoc2File> files);

        int GetCurIndexWaitingFileList(string token, int pageNum, int pageSize, out int totalCount, out List<IEDoc2File> files);

        int ChangeCurIndexAllFile(string token);

        int ChangeCurIndexFile(string token, int fileId);

        int GetVerIndexFailedFileList(string token, int pageNum, int pageSize, out int totalCount, out List<IEDoc2FileVer> fileVers);

        int GetVerIndexWaitingFileList(string token, int pageNum, int pageSize, out int totalCount, out List<IEDoc2FileVer> fileVers);

        int ChangeVerIndexFile(string token, int fileId);

        int ChangeVerIndexAllFile(string token);

        int GetIndexFailedFolderList(string token, int pageNum, int pageSize, out int totalCount, out List<IEDoc2Folder> folders);

        int GetIndexWaitingFolderList(string token, int pageNum, int pageSize, out int totalCount, out List<IEDoc2Folder> folders);

        int GetCurIndexFailedFolderList(string token, int pageNum, int pageSize, out int totalCount, out List<IEDoc2Folder> folders);

        int GetCurIndexWaitingFolderList(string token, int pageNum, int pageSize, out int totalCount, out List<IEDoc2Folder> folders);

        int ChangeFolderIndex(string token, int folderId);

        int ChangeCurIndexFolder(string token, int folderId);

        int ChangeCurIndexAllFolder(string token);

        int GetFailedFileCount();

        int GetIndexNormalCount();

        int GetWaitingFileCount();

        int GetFailedFolderCount();

        int GetIndexNormalFolderCount();

        int GetWaitingFolderCount();

        int GetFailedFileContentCount();

        int GetIndexNormalFileContentCount();

        int GetWaitingFileContentCount();

        int GetIndexFileList(int topN, int indexState, ref List<EDoc2IndexInfo> data);

        int GetIndexFileContentList(int topN, int indexState, ref List<EDoc2IndexInfo> data);

        int GetIndexFolderList(int topN, int indexState, ref List<EDoc2IndexInfo> data);

        int InsertIndexFile(int objectId, int indexState, int indexSite, string indexStoreName, int indexCount);

        int InsertIndexContentFile(int objectId, int indexState, int indexSite, string indexStoreName, int indexCount);

        int InsertIndexFolder(int objectId, int indexState, int indexSite, string indexStoreName, int indexCount);

        int UpdateIndex(string objectIds, int objType, int indexState, int indexSite, string indexStoreName, int indexCount);

        int DeleteIndexFile(int objectId);

        int DeleteIndexContentFile(int objectId);

        int DeleteIndexFolder(int objectId);

        int DeleteIndex(string objectIds, int objType);

        int ChangeIndexCoreState(string token, int coreId, int coreState);

        int GetIndexCoreByCoreId(string token, int coreId, out IEDoc2IndexCore indexCore);
    }
}
