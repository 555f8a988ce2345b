using System;
using System.Collections.Generic;
using MelvoZa.Document;

namespace MelvoZa.Services
{
    public partial class DocumentManagement
    {
        public int IsMetaDocView(string riValue, out bool isMetaDocView, out List<DocView.DocViewInfo> docViews)
        {
            throw new NotImplementedException();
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
