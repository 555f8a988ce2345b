using System.Collections.Generic;
using MelvoZa.Document;

namespace MelvoZa.Services
{
    public partial interface IDocumentManagement
    {
        int IsMetaDocView(string riValue, out bool isMetaDocView, out List<DocView.DocViewInfo> docViews);

        int GetFileVerById(string token, int fileVerId, out IEDoc2FileVer fileVer);

        void RemoveFolderCache(int folderId);

        void RemoveFileCache(int fileId);
    }
}
