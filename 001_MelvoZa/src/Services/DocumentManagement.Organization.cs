using System;
using System.Collections.Generic;
using MelvoZa.PermCtrl.DocPerm;
using MelvoZa.Team;

namespace MelvoZa.Services
{
    public partial class DocumentManagement
    {
        public int GetUserObjPermByUserId(int userId)
        {
            throw new NotImplementedException();
        }

        public int GetFileAndFolderPermissionCount(int userId)
        {
            throw new NotImplementedException();
        }

        public int RemovePermissionsByUserId(string token, int userId, int newUserId)
        {
            throw new NotImplementedException();
        }

        public int GetTeamChildrenById(int userId, int teamType, string sortField, bool sortDesc, int pageSize, int pageNum, out int totalCount, out List<TeamInfo> teams)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// The names of the folders of the path of folder ids, joined by '\'.
        /// </summary>
        public string GetActualFolderPath(string folderPath)
        {
            _instance.EDoc2FolderManagement.GetFolderNamePath(folderPath, out string namePath);
            return namePath;
        }

        public int UndoCreateInVerByfile(string token, int fileId)
        {
            throw new NotImplementedException();
        }
    }
}
