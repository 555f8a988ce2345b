using System.Collections.Generic;
using MelvoZa.Document;

namespace MelvoZa.Services
{
    public partial interface IEDoc2FolderManagement
    {
        int GetPagedChildren(string token, int folderId, int childType, int pageNum, string sortField, bool sortDesc, int docViewId, int pageSize, ref int newPageSize, ref int pageCount, ref int totalCount, ref List<IEDoc2Folder> folders, ref List<IEDoc2File> files);

        int GetFolderPermissionTemplate(string token, int folderId, ref int templateId);
    }
}
