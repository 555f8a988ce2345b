using System.Collections.Generic;
using MelvoZa.Document;

namespace MelvoZa.Services
{
    /// <summary>
    /// The folder tree and the folder lists page by page.
    /// </summary>
    public partial interface IDocumentManagement
    {
        int GetFolderByIdForLeft(string token, int folderId, out EDoc2FolderInfo folder, bool noCalcPerm = false);

        int GetChildFolderList(string token, int folderId, int pageNum, int pageSize, out List<EDoc2FolderInfoLeft> folderList, out int totalCount, bool getPermission);

        int GetPagedChildFileList(string token, int folderId, int pageSize, int pageNum, out int pageCount, out int totalCount, out List<IEDoc2File> files);

        int GetFolderListByName(string token, string folderName, int personalFolderId, out List<EDoc2FolderInfo> folders);

        int GetFolderChildren(string token, int folderId, int docViewId, string argsXml, out IDocListInfo docList, bool noCalcPerm);
    }
}
