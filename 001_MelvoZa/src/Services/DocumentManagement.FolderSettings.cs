using System;
using System.Collections.Generic;
using MelvoZa.Document;
using MelvoZa.PermCtrl.DocPerm;
using MelvoZa.Team;

namespace MelvoZa.Services
{
    /// <summary>
    /// Root folders, folder sizes and the other folder settings.
    /// </summary>
    public partial class DocumentManagement
    {
        public int CreateRootFolder(string token, string folderName, string folderCode, string folderRemark)
        {
            throw new NotImplementedException();
        }

        public int GetRootFolderList(string token, string folderName, int pageNum, int pageSize, string sortField, bool sortDesc, out int totalCount, out List<EDoc2FolderInfo> folderList)
        {
            throw new NotImplementedException();
        }

        public int GetSecurityLevel(int securityLevelId, out string levelName)
        {
            throw new NotImplementedException();
        }

        public int GetFilePublishByCode(string code, out IEDoc2FilePublish publish)
        {
            throw new NotImplementedException();
        }

        public int SetFolderSize(int folderId, IFolderSizeChildCacheEntity folderSize)
        {
            throw new NotImplementedException();
        }

        public int GetFolderIsArcFolder(string token, int folderId, ref bool isArcFolder)
        {
            throw new NotImplementedException();
        }

        public int GetFileVersionContent(string token, int fileVerId, out string content)
        {
            throw new NotImplementedException();
        }

        public int FileVersionContentTypeCheck(string extension)
        {
            throw new NotImplementedException();
        }
    }
}
