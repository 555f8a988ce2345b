using System.Collections.Generic;
using MelvoZa.Document;

namespace MelvoZa.Services
{
    public partial interface IDocumentManagement
    {
        int GetFavoriteDocViewList(string token, int entryType, int entryId, out List<DocView.DocViewInfo> docViewList);
    }
}
