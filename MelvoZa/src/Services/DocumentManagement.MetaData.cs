using System.Collections.Generic;
using MelvoZa.Document;

namespace MelvoZa.Services
{
    public partial class DocumentManagement
    {
        /// <summary>
        /// Whether a list view shows the metadata type or attribute (riValue "meta:{typeId}" or
        /// "meta:{typeId}\{attrId}"), and those views. The folders show the standard list views only, which show no
        /// metadata: nothing in the program defines other views.
        /// </summary>
        public int IsMetaDocView(string riValue, out bool isMetaDocView, out List<DocView.DocViewInfo> docViews)
        {
            docViews = new List<DocView.DocViewInfo>();
            isMetaDocView = false;
            return (int)Common.EDocErrorCode.Success;
        }

        /// <summary>
        /// The version, for a signed-in user.
        /// </summary>
        public int GetFileVerById(string token, int fileVerId, out IEDoc2FileVer fileVer)
        {
            fileVer = null;
            int result = CheckToken(token);
            return result == (int)Common.EDocErrorCode.Success ? GetFileVerById(fileVerId, out fileVer) : result;
        }

        /// <summary>
        /// Folders are read from the database on each call: no cache holds them.
        /// </summary>
        public void RemoveFolderCache(int folderId)
        {
        }

        /// <summary>
        /// Files are read from the database on each call: no cache holds them.
        /// </summary>
        public void RemoveFileCache(int fileId)
        {
        }
    }
}
