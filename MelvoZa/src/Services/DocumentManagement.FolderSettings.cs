using System;
using System.Collections.Generic;
using System.Linq;
using MelvoZa.Common;
using MelvoZa.Data.DataEntities;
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
            return securityLevelId <= 0 ? (int)EDocErrorCode.Success : (int)EDocErrorCode.Unsuccessful;
        }

        /// <summary>
        /// Keeps the counted size and the counts of the folders and files directly in it on the folder.
        /// </summary>
        public int SetFolderSize(int folderId, IFolderSizeChildCacheEntity folderSize)
        {
            DmsFolderDataEntity folder = GetFolderEntity(folderId);
            if (folder == null)
            {
                return EDoc2WebCode.DS_FolderNotFound;
            }
            folder.FolderSize = folderSize.FolderSize;
            folder.FolderChildFoldersCount = folderSize.ChildFolderCurr;
            folder.FolderChildFilesCount = folderSize.ChildFileCurr;
            _instance.DataProviderManager.DmsFolderDataProvider.Update(folder);
            return (int)EDocErrorCode.Success;
        }

        /// <summary>
        /// Whether files of the folder are archived: it or a folder above it has an archive condition.
        /// </summary>
        public int GetFolderIsArcFolder(string token, int folderId, ref bool isArcFolder)
        {
            DmsFolderDataEntity folder = GetFolderEntity(folderId);
            if (folder == null)
            {
                return EDoc2WebCode.DS_FolderNotFound;
            }
            var configs = _instance.DataProviderManager.DmsFolderConfigDataProvider;
            isArcFolder = folder.FolderPath.Split(PathSeparator).Any(id => !string.IsNullOrEmpty(configs.SelectByPrimaryKeys(int.Parse(id))?.ArchiveConditionXml));
            return (int)EDocErrorCode.Success;
        }

        /// <summary>
        /// The text of a version of a file whose kind is text (as the search index reads it); "EX:" and a code when
        /// its kind isn't, or its content isn't stored.
        /// </summary>
        public int GetFileVersionContent(string token, int fileVerId, out string content)
        {
            content = null;
            int result = CheckToken(token);
            DmsFileVerDataEntity version = _instance.DataProviderManager.DmsFileVerDataProvider.SelectByPrimaryKeys(fileVerId);
            if (result == (int)EDocErrorCode.Success)
            {
                content = version == null ? "EX:" + Common.EDoc2WebCode.DS_FileVersionNotFoundById
                    : FileVersionContentTypeCheck(version.FileVerExtName) != 0 ? "EX:" + (int)Common.EDocErrorCode.InvalidArgument
                    : ReadText(fileVerId) ?? "EX:" + Common.EDoc2WebCode.DS_FileVersionNotFoundById;
            }
            return result;
        }

        /// <summary>
        /// 0 when versions of files of the extension (".txt") compare as text, else 1.
        /// </summary>
        public int FileVersionContentTypeCheck(string extension)
        {
            return SearchManagement.TextExtensions.Contains((extension ?? string.Empty).ToLowerInvariant()) ? 0 : 1;
        }

        /// <summary>
        /// The size limit a new team folder gets (the instance's setting).
        /// </summary>
        public int GetTeamFolderMaxSizeDefault(string token, ref long maxSize)
        {
            maxSize = _instance.InstanceConfiguration.TeamContentLibDefaultSize;
            return CheckToken(token);
        }

        /// <summary>
        /// Whether the folder is kept offline (EDoc2FolderManagement.UpdateFolderOfflinePermission).
        /// </summary>
        public int GetFolderOfflinePerm(string token, int folderId, out bool offlineEnable)
        {
            int result = GetFolderById(token, folderId, out IEDoc2Folder folder);
            offlineEnable = result == (int)EDocErrorCode.Success && GetFolderEntity(folderId).FolderOfflineState == 1;
            return result;
        }

        /// <summary>
        /// Success when the user's permission on the folder holds every bit of permission, else access denied.
        /// </summary>
        public int NewCheckFolderPermission(int userId, IEDoc2Folder folder, int permission)
        {
            int held = 0;
            GetFolderUserPermission(userId, folder.FolderId, ref held);
            return (held & permission) == permission ? (int)EDocErrorCode.Success : EDoc2WebCode.DS_AccessDenyed;
        }
    }
}
