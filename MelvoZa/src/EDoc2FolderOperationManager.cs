using System;
using System.Collections.Generic;
using System.Linq;
using MelvoZa.Data.DataEntities;

namespace MelvoZa
{
    /// <summary>
    /// The folders under a folder, down to a number of levels, for the folder reports.
    /// </summary>
    public class EDoc2FolderOperationManager
    {
        private readonly IEDoc2Instance instance;

        public EDoc2FolderOperationManager(IEDoc2Instance instance)
        {
            this.instance = instance;
        }

        /// <summary>
        /// One page of the folders (not deleted) under the folder, down to depth levels (all for 0 or less), created
        /// between start and end, sorted by a column of the folder (its name when there is no such column).
        /// </summary>
        public void GetFolderChildsByDepth(int folderId, int depth, DateTime start, DateTime end, int pageIndex, int pageSize, string sortField, bool sortDesc, ref int totalRecords, ref List<DmsFolderDataEntity> folderList)
        {
            DmsFolderDataEntity folder = instance.DataProviderManager.DmsFolderDataProvider.SelectByPrimaryKeys(folderId);
            if (folder == null)
            {
                totalRecords = 0;
                folderList = new List<DmsFolderDataEntity>();
                return;
            }
            string inside = folder.FolderPath + "\\";
            int levels = folder.FolderPath.Count(c => c == '\\') + depth;
            List<DmsFolderDataEntity> folders = instance.DataProviderManager.DmsFolderDataProvider.Query(f => !f.IsDeleted)
                .Where(f => f.FolderCreateTime >= start && f.FolderCreateTime <= end && f.FolderPath.StartsWith(inside) && (depth <= 0 || f.FolderPath.Count(c => c == '\\') <= levels))
                .ToList();
            System.Reflection.PropertyInfo sortBy = typeof(DmsFolderDataEntity).GetProperty(sortField ?? string.Empty) ?? typeof(DmsFolderDataEntity).GetProperty("FolderName");
            folders = (sortDesc ? folders.OrderByDescending(f => sortBy.GetValue(f)) : folders.OrderBy(f => sortBy.GetValue(f))).ToList();
            totalRecords = folders.Count;
            folderList = pageSize > 0 ? folders.Skip((Math.Max(1, pageIndex) - 1) * pageSize).Take(pageSize).ToList() : folders;
        }

        /// <summary>
        /// All the folders (not deleted) under the folder, down to depth levels (all for 0 or less), by name.
        /// </summary>
        public void GetFolderChildsByDepth(int folderId, int depth, out List<DmsFolderDataEntity> folderList)
        {
            int totalRecords = 0;
            folderList = null;
            GetFolderChildsByDepth(folderId, depth, DateTime.MinValue, DateTime.MaxValue, 0, 0, null, false, ref totalRecords, ref folderList);
        }

        /// <summary>
        /// The ids, comma-separated, of the folder and of the folders under it down to depth levels.
        /// </summary>
        public void GetFolderChildrenByDepth(int folderId, int depth, ref string folderIds)
        {
            GetFolderChildsByDepth(folderId, depth, out List<DmsFolderDataEntity> folders);
            folderIds = string.Join(",", new[] { folderId }.Concat(folders.Select(f => f.FolderId)));
        }

        /// <summary>
        /// One page of the permissions given on the folders of folderIds (comma-separated); total: how many there are.
        /// Whose they are and their sets are sorted out by the caller (userId, permCateId).
        /// </summary>
        public void GetAllPermissionEntryListRecord(string sortField, int pageNum, int pageSize, int folderId, string folderIds, int userId, int permCateId, ref int total, out List<PermCtrl.DocPerm.DocPermissionEntry> entries)
        {
            entries = ((Services.DocumentManagement)instance.DocumentManagement).PermissionPage(Document.EDoc2AccessType.Folder, SplitIds(folderIds), pageNum, pageSize, ref total);
        }

        internal static IEnumerable<int> SplitIds(string ids)
        {
            return (ids ?? string.Empty).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(int.Parse);
        }

        /// <summary>
        /// As GetFolderChildsByDepth, under the personal folders' top folder.
        /// </summary>
        public void GetPersonalFolderChildsByDepth(int folderId, int depth, DateTime start, DateTime end, int pageIndex, int pageSize, string sortField, bool sortDesc, ref int totalRecords, ref List<DmsFolderDataEntity> folderList)
        {
            GetFolderChildsByDepth(folderId, depth, start, end, pageIndex, pageSize, sortField, sortDesc, ref totalRecords, ref folderList);
        }
    }
}
