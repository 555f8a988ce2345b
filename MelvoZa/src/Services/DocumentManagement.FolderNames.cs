using System.Collections.Generic;
using System.Linq;
using MelvoZa.Common;
using MelvoZa.Data.DataEntities;
using MelvoZa.Document;

namespace MelvoZa.Services
{
    /// <summary>
    /// Folders found by their name in a parent (in any case, as CreateFolder compares them), the recycle bin's counts
    /// and a folder's name path by its id.
    /// </summary>
    public partial class DocumentManagement
    {
        /// <summary>
        /// Whether the parent holds a folder of the name; the answer is that folder's id (0 when there is none).
        /// </summary>
        public int ExistsFolder(string token, int parentFolderId, string folderName, out bool existed)
        {
            IEDoc2Folder folder = null;
            existed = GetFolderByName(token, parentFolderId, folderName, ref folder) == EDoc2WebCode.OK && folder != null;
            return existed ? folder.FolderId : 0;
        }

        /// <summary>
        /// The folder of the name in the parent, for a signed-in user (null when there is none).
        /// </summary>
        public int GetFolderByName(string token, int parentFolderId, string folderName, ref IEDoc2Folder folder)
        {
            int result = CheckToken(token);
            if (result == EDoc2WebCode.OK)
            {
                folder = ToFolder(SiblingNamed(parentFolderId, (folderName ?? string.Empty).Trim(), 0));
            }
            return result;
        }

        /// <summary>
        /// The size and counts of what the token's user deleted into the recycle bin: the folders and files put there
        /// (the Curr counts), with all that the folders hold.
        /// </summary>
        public int GetDeleteFolderSizeChildCount(string token, out IFolderSizeChildCacheEntity folderSize)
        {
            folderSize = null;
            UserInfoOf(token, out int userId, out int result);
            if (result != EDoc2WebCode.OK)
            {
                return result;
            }
            List<DmsFolderDataEntity> folders = DeletedFolders(new[] { userId }, System.DateTime.MinValue, System.DateTime.MinValue, null);
            List<DmsFileDataEntity> files = DeletedFiles(new[] { userId }, System.DateTime.MinValue, System.DateTime.MinValue, null);
            var total = new FolderSizeChildCacheEntity
            {
                FolderSize = files.Sum(f => f.FileCurSize),
                ChildFiles = files.Count,
                ChildFolders = folders.Count,
                ChildFileCurr = files.Count,
                ChildFolderCurr = folders.Count
            };
            foreach (DmsFolderDataEntity folder in folders)
            {
                CountFolder(folder, out IFolderSizeChildCacheEntity inside);
                total.FolderSize += inside.FolderSize;
                total.ChildFiles += inside.ChildFiles;
                total.ChildFolders += inside.ChildFolders;
            }
            folderSize = total;
            return result;
        }

        /// <summary>
        /// The names of the folder's path, joined by '\' (empty when there is no such folder).
        /// </summary>
        public string GetActualFolderPath(int folderId)
        {
            DmsFolderDataEntity folder = _instance.DataProviderManager.DmsFolderDataProvider.SelectByPrimaryKeys(folderId);
            return folder == null ? string.Empty : GetActualFolderPath(folder.FolderPath);
        }
    }
}
