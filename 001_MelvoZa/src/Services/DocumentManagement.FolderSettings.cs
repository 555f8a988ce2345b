using System;
using System.Collections.Generic;
using MelvoZa.Document;
using MelvoZa.PermCtrl.DocPerm;
using MelvoZa.Team;

namespace MelvoZa.Services
{
    /// <summary>
    /// The other calls of the folder handlers: root folders, folder sizes and settings, team folders, and the
    /// permissions and offline permissions of folders and files.
    /// </summary>
    public partial class DocumentManagement
    {
        /// <summary>
        /// The name of a security level: empty for none (0). No security levels are kept in this build, so any
        /// other level is not found.
        /// </summary>
        public int GetSecurityLevel(int securityLevelId, out string levelName)
        {
            levelName = string.Empty;
            return securityLevelId <= 0 ? (int)Common.EDocErrorCode.Success : (int)Common.EDocErrorCode.Unsuccessful;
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

        public int GetDissolvedTeamFolderChildren(string token, int folderId, int docViewId, string argsXml, out IEDoc2Folder folder, out Dictionary<string, object> thisFolder, out List<DocView.DocViewInfo> docViewInfos, out IDocListInfo docList)
        {
            throw new NotImplementedException();
        }

        public int GetTeamChildren(string token, int folderId, string sortName, bool sortDesc, int pageSize, int pageNum, out int total, out List<TeamInfo> teamList)
        {
            throw new NotImplementedException();
        }

        public int GetNewTeamChildren(string token, int folderId, string sortName, bool sortDesc, int pageSize, int pageNum, out int total, out List<TeamInfo> teamList)
        {
            throw new NotImplementedException();
        }

        public int GetTeamUserCount(string token, int teamId, out int writeCount, out int readCount)
        {
            throw new NotImplementedException();
        }

        public int GetTeamFolderMaxSizeDefault(string token, ref long maxSize)
        {
            throw new NotImplementedException();
        }

        public int GetOfflineAllPerms(string token, string objectType, int objectId, out List<IEDoc2OfflinePerm> perms)
        {
            throw new NotImplementedException();
        }

        public int SetOfflinePerms(string token, string objectType, List<IEDoc2OfflinePerm> addPerms, List<IEDoc2OfflinePerm> deletePerms, List<IEDoc2OfflinePerm> updatePerms)
        {
            throw new NotImplementedException();
        }

        public int GetFolderOfflinePerm(string token, int folderId, out bool offlineEnable)
        {
            throw new NotImplementedException();
        }

        public int NewCheckFolderPermission(int userId, IEDoc2Folder folder, int permission)
        {
            throw new NotImplementedException();
        }
    }
}
