using System.Collections.Generic;
using System.Linq;
using MelvoZa.Data.DataEntities;
using MelvoZa.Document;

namespace MelvoZa.Core.Managers.Report
{
    /// <summary>
    /// Chooses the files that the file operation reports count.
    /// </summary>
    public class EDoc2FileOperationCountManager
    {
        private readonly IEDoc2Instance instance;

        public EDoc2FileOperationCountManager(IEDoc2Instance instance)
        {
            this.instance = instance;
        }

        /// <summary>
        /// The ids, comma-separated, of the files (uploaded, not deleted) in the folder, and with recursive 1 also in the
        /// folders below it; empty when there is no such folder.
        /// </summary>
        public void GetFilesByFolderId(int folderId, int recursive, ref string filesStr)
        {
            DmsFolderDataEntity folder = instance.DataProviderManager.DmsFolderDataProvider.SelectByPrimaryKeys(folderId);
            if (folder == null)
            {
                filesStr = string.Empty;
                return;
            }
            string below = folder.FolderPath + "\\";
            IList<DmsFileDataEntity> files = instance.DataProviderManager.DmsFileDataProvider.Query(f => !f.IsDeleted && f.FileState != (int)EDoc2FileStatus.Uploading)
                .Where(f => f.ParentFolderId == folderId || (recursive == 1 && f.FilePath.StartsWith(below))).ToList();
            filesStr = string.Join(",", files.Select(f => f.FileId));
        }

        /// <summary>
        /// The ids, comma-separated, of the files in the folder (and with recursive 1 below it), and by file id the
        /// folder each is in.
        /// </summary>
        public void GetFilesByFolderId(int folderId, int recursive, ref string filesStr, ref Dictionary<string, object> folders)
        {
            GetFilesByFolderId(folderId, recursive, ref filesStr);
            foreach (int fileId in EDoc2FolderOperationManager.SplitIds(filesStr))
            {
                instance.DocumentManagement.GetFileById(fileId, out IEDoc2File file);
                folders[fileId.ToString()] = file.ParentFolderId;
            }
        }

        /// <summary>
        /// One page of the permissions given on the files of filesStr (comma-separated); total: how many there are.
        /// Whose they are and their sets are sorted out by the caller (userId, permCateId).
        /// </summary>
        public void GetAllPermissionEntryListRecord(string sortField, bool sortDesc, int pageNum, int pageSize, int folderId, string filesStr, Dictionary<string, object> folders, int userId, int permCateId, ref int total, out List<PermCtrl.DocPerm.DocPermissionEntry> entries)
        {
            entries = ((MelvoZa.Services.DocumentManagement)instance.DocumentManagement).PermissionPage(EDoc2AccessType.File, EDoc2FolderOperationManager.SplitIds(filesStr), pageNum, pageSize, ref total);
        }
    }
}
