using System;
using System.Collections.Generic;
using MelvoZa.Document;

namespace MelvoZa.Services
{
    /// <summary>
    /// The recycle bin: its pages, clearing and restoring.
    /// </summary>
    public partial class DocumentManagement
    {
        public int GetDeleteFolderSizeChildCount(string token, int folderId, out IFolderSizeChildCacheEntity folderSize)
        {
            throw new NotImplementedException();
        }

        public int GetDeleteFolderSizeChildCountByPath(string token, string path, out IFolderSizeChildCacheEntity folderSize)
        {
            throw new NotImplementedException();
        }

        public int GetPagedRecycleBin(string token, int pageNum, int pageSize, string pageType, string orderField, bool orderDesc, string searchKey, out int outPageSize, out int childFolderCount, out int childFileCount, out int totalEntryCount, out List<IEDoc2Folder> folders, out List<IEDoc2File> files)
        {
            throw new NotImplementedException();
        }

        public int ClearAllAsync(string token, out string taskId)
        {
            throw new NotImplementedException();
        }

        public int ClearAllFileAsync(string token, string path, out string taskId)
        {
            throw new NotImplementedException();
        }

        public int ClearAsync(string token, int[] folderIds, int[] fileIds, out string taskId)
        {
            throw new NotImplementedException();
        }

        public int ClearAsyncBack(string token, int[] folderIds, int[] fileIds, out string taskId)
        {
            throw new NotImplementedException();
        }

        public int RestoreAsync(string token, int[] folderIds, int[] fileIds, int targetFolderId, bool keepPermission, out string taskId)
        {
            throw new NotImplementedException();
        }

        public int RestoreAsync(string token, int[] folderIds, int[] fileIds, out string taskId)
        {
            throw new NotImplementedException();
        }
    }
}
