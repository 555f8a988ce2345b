using System.Collections.Generic;
using MelvoZa.Document;

namespace MelvoZa.Services
{
    public partial interface IDocumentManagement
    {
        int GetSearchDocViewList(string token, int entryType, int entryId, out List<DocView.DocViewInfo> docViewList);

        int GetTopPersonalFolder(string token, ref IEDoc2Folder folder);

        int GetSearchList(List<int> folderIds, List<int> fileIds, out IDocListInfo docList);
    }
}
