using System;
using System.Collections.Generic;
using MelvoZa.Document;
using MelvoZa.PermCtrl.DocPerm;
using MelvoZa.Team;

namespace MelvoZa.Services
{
    /// <summary>
    /// The team folders.
    /// </summary>
    public partial class DocumentManagement
    {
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
    }
}
