using System;
using System.Collections.Generic;
using MelvoZa.Data.DataEntities;
using MelvoZa.Document;

namespace MelvoZa.Services
{
    /// <summary>
    /// The calls of the virtual-drive client.
    /// </summary>
    public partial interface IDocumentManagement
    {
        int DeleteCheck(string token, int[] folderIds, int[] fileIds, bool toRecycleBin);

        int CopyCheck(string token, int[] folderIds, int[] fileIds, int targetFolderId, bool copyMetadata, bool copyPermission, bool copyCustomEvents);

        int MoveCheck(string token, int[] folderIds, int[] fileIds, int targetFolderId, bool ignorePermission);

        int GetFolderByNamePath(string token, string namePath, out int folderId);

        string GetActualFilePath(int fileId);

        int GetFilesByIds(string token, List<int> fileIds, out List<IEDoc2File> files);

        int GetChildFolderList(string token, int folderId, out List<EDoc2FolderInfo> folderList);

        int GetFileDifferenceByTime_ForVdrive(string token, int folderId, DateTime startTime, int pageIndex, int pageSize, out int count, out int folderChildFilesCount, out int folderChildFoldersCount, out DateTime diffTime, out IList<object> changeFiles, out IList<object> changeFolders);

        int GetFileDifferenceByTime_ForVdrive(string token, int folderId, DateTime startTime, int pageIndex, int pageSize, out int fileCount, out DateTime diffTime, out IList<DmsFileDataEntity> files);

        int GetFileDifferenceByFolderId_ForVdrive(string token, int folderId, DateTime startTime, DateTime endTime, int pageIndex, int pageSize, out int count, out int folderChildFilesCount, out int folderChildFoldersCount, out DateTime diffTime, out DateTime endDiffTime, out IList<object> changeFiles, out IList<object> changeFolders);
    }
}
