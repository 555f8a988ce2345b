using System;
using MelvoZa.Document;
using System.Collections.Generic;
using MelvoZa.Common;

namespace MelvoZa.Services
{
    public partial class EDoc2FolderManagement : EDoc2ServiceBase, IEDoc2FolderManagement, IBaseManagement
    {
        /// <summary>
        /// The names of the folders of a path of folder ids ("1\5\9"), joined by '\'.
        /// </summary>
        /// <summary>
        /// The folder's path of names (as GetFolderNamePath).
        /// </summary>
        public int GetRelativePath(string folderPath, out string relativePath)
        {
            return GetFolderNamePath(folderPath, out relativePath);
        }

        public int GetFolderNamePath(string folderPath, out string namePath)
        {
            namePath = NamePath(folderPath, true);
            return (int)EDocErrorCode.Success;
        }

        /// <summary>
        /// The names of the folders of the path; with topKeys the top folders go by the keys that the website's
        /// callers read and show by name (PublicRoot, PersonalRoot, Team).
        /// </summary>
        internal string NamePath(string folderPath, bool topKeys)
        {
            var names = new List<string>();
            foreach (string id in folderPath.Split(new[] { '\\' }, StringSplitOptions.RemoveEmptyEntries))
            {
                IEDoc2Folder folder;
                _instance.DocumentManagement.GetFolderById(Convert.ToInt32(id), out folder);
                if (folder != null)
                {
                    names.Add(!topKeys ? folder.FolderName : folder.FolderId == DocumentManagement.TopPublicFolderId ? "PublicRoot" : folder.FolderId == DocumentManagement.TopPersonalFolderId ? "PersonalRoot" : folder.FolderId == DocumentManagement.TopTeamFolderId ? "Team" : folder.FolderName);
                }
            }
            return string.Join("\\", names);
        }

        public int CalculatePermission(string token, int folderId, out int permission)
        {
            return _instance.DocumentManagement.GetFolderUserPermission(token, folderId, out permission);
        }

        /// <summary>
        /// The user's (by number) permission on the folder (shareCode is not read: no share grants it).
        /// </summary>
        public int CalculatePermissionByUserId(string token, int folderId, int userId, out int permission, string shareCode)
        {
            permission = 0;
            return _instance.DocumentManagement.GetFolderUserPermission(userId, folderId, ref permission);
        }

        /// <summary>
        /// The permissions given on the folder, and those it inherits from the folders above it.
        /// </summary>
        public int GetAllPermissionEntryList(string token, int folderId, out List<MelvoZa.PermCtrl.DocPerm.IDocPermissionEntry> permissions, out List<MelvoZa.PermCtrl.DocPerm.IDocPermissionEntry> inheritedPermissions)
        {
            permissions = inheritedPermissions = null;
            int result = _instance.DocumentManagement.GetFolderById(token, folderId, out IEDoc2Folder folder);
            if (result == (int)EDocErrorCode.Success)
            {
                ((DocumentManagement)_instance.DocumentManagement).GetAllPermissionEntryList(EDoc2AccessType.Folder, folderId, folder.FolderPath, out permissions, out inheritedPermissions);
            }
            return result;
        }

        /// <summary>
        /// Keeps the folder offline (1) or not (2).
        /// </summary>
        public int UpdateFolderOfflinePermission(string token, int folderId, int offlineState)
        {
            int result = _instance.DocumentManagement.GetFolderById(token, folderId, out IEDoc2Folder found);
            if (result == (int)EDocErrorCode.Success)
            {
                Data.DataEntities.DmsFolderDataEntity folder = _instance.DataProviderManager.DmsFolderDataProvider.SelectByPrimaryKeys(folderId);
                folder.FolderOfflineState = offlineState;
                _instance.DataProviderManager.DmsFolderDataProvider.Update(folder);
            }
            return result;
        }
    }
}
