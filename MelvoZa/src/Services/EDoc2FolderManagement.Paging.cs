using System.Collections.Generic;
using MelvoZa.Common;
using MelvoZa.Document;

namespace MelvoZa.Services
{
    /// <summary>
    /// A folder's children page by page, and the permission template it takes.
    /// </summary>
    public partial class EDoc2FolderManagement
    {
        /// <summary>
        /// One page of the folder's folders, files or both (ChildType) as DocumentManagement pages them; every list view
        /// (docViewId) pages them alike.
        /// </summary>
        public int GetPagedChildren(string token, int folderId, int childType, int pageNum, string sortField, bool sortDesc, int docViewId, int pageSize, ref int newPageSize, ref int pageCount, ref int totalCount, ref List<IEDoc2Folder> folders, ref List<IEDoc2File> files)
        {
            return ((DocumentManagement)_instance.DocumentManagement).GetPagedChildren(token, folderId, childType, pageNum, sortField, sortDesc, pageSize, ref newPageSize, ref pageCount, ref totalCount, ref folders, ref files);
        }

        /// <summary>
        /// The permission template the folder takes: its own, or the one it inherits (GetSuccessionPermissionTemplateId);
        /// templateId is left as it is when it has none.
        /// </summary>
        public int GetFolderPermissionTemplate(string token, int folderId, ref int templateId)
        {
            int result = _instance.DocumentManagement.GetSuccessionPermissionTemplateId(token, folderId, out int found);
            if (result == (int)EDocErrorCode.Success)
            {
                templateId = found;
            }
            return result;
        }
    }
}
