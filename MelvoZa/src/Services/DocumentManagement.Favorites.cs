using System.Collections.Generic;
using MelvoZa.Document;

namespace MelvoZa.Services
{
    public partial class DocumentManagement
    {
        /// <summary>
        /// The list views of the favorites' node entryId (entry type 256).
        /// </summary>
        public int GetFavoriteDocViewList(string token, int entryType, int entryId, out List<DocView.DocViewInfo> docViewList)
        {
            return GetEntyDocViewList(token, entryType, entryId, out docViewList);
        }
    }
}
