using System;
using System.Collections;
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

        /// <summary>
        /// Writes the user's new name where folders and files keep it as the name of their operator.
        /// </summary>
        public void UpdateAllFolderAndFileUserNameByUserId(int userIdentityId, string userName)
        {
            var columns = new[]
            {
                ("DmsFolderDataEntity", "FolderCreateOperator", "FolderCreateOperatorName"),
                ("DmsFolderDataEntity", "FolderModifyOperator", "FolderModifyOperatorName"),
                ("DmsFolderDataEntity", "FolderDeleteOperator", "FolderDeleteOperatorName"),
                ("DmsFileDataEntity", "FileDeleteOperator", "FileDeleteOperatorName"),
                ("DmsFileDataEntity", "FileCurrentOperatorId", "FileCurrentOperatorName")
            };
            foreach (var (entity, idColumn, nameColumn) in columns)
            {
                _instance.DataProviderManager.DmsFolderDataProvider.UpdateBYHQL("update " + entity + " set " + nameColumn + " = :name where " + idColumn + " = :id",
                    new Hashtable { ["name"] = userName, ["id"] = userIdentityId });
            }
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
