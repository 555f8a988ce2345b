using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using MelvoZa.Data;
using MelvoZa.Data.DataEntities;
using NHibernate;

namespace MelvoZa
{
    /// <summary>
    /// Folders chosen by how many files or folders they hold.
    /// </summary>
    public class EDoc2FolderManager
    {
        private readonly IEDoc2Instance instance;

        public EDoc2FolderManager(IEDoc2Instance instance)
        {
            this.instance = instance;
        }

        /// <summary>
        /// One page of the folders (not deleted) with at least minChildFile files in them and fewer than
        /// maxChildFile (no upper bound when null), the fullest first.
        /// </summary>
        public List<DmsFolderDataEntity> GetFolderByChildFileRangeList(int minChildFile, int? maxChildFile, int pageNum, int pageSize, out int totalCount)
        {
            return Page(f => f.FolderChildFilesCount >= minChildFile && (maxChildFile == null || f.FolderChildFilesCount < maxChildFile), f => f.FolderChildFilesCount, pageNum, pageSize, out totalCount);
        }

        /// <summary>
        /// One page of the folders (not deleted) with at least minChildFolder folders in them and fewer than
        /// maxChildFolder (no upper bound when null), the fullest first.
        /// </summary>
        public List<DmsFolderDataEntity> GetFolderByChildFolderRangeList(int minChildFolder, int? maxChildFolder, int pageNum, int pageSize, out int totalCount)
        {
            return Page(f => f.FolderChildFoldersCount >= minChildFolder && (maxChildFolder == null || f.FolderChildFoldersCount < maxChildFolder), f => f.FolderChildFoldersCount, pageNum, pageSize, out totalCount);
        }

        /// <summary>
        /// One page (from 1) of the folders (not deleted) directly in the folder, by name, and how many there are.
        /// </summary>
        public int GetChildFolderListByPage(int folderId, int pageNum, int pageSize, ref List<Document.IEDoc2FolderSimple> folders, ref int totalCount)
        {
            List<DmsFolderDataEntity> children = instance.DataProviderManager.DmsFolderDataProvider.Query(f => f.ParentFolderId == folderId && !f.IsDeleted).OrderBy(f => f.FolderName).ToList();
            totalCount = children.Count;
            folders = children.Skip((System.Math.Max(pageNum, 1) - 1) * pageSize).Take(pageSize)
                .Select(f => new Document.IEDoc2FolderSimple { FolderId = f.FolderId, FolderName = f.FolderName, FolderPath = f.FolderPath, FolderType = f.FolderType }).ToList();
            return 0;
        }

        private static List<DmsFolderDataEntity> Page(Expression<System.Func<DmsFolderDataEntity, bool>> range, Expression<System.Func<DmsFolderDataEntity, int>> order, int pageNum, int pageSize, out int totalCount)
        {
            using (ISession session = SessionManager.OpenSession())
            {
                IQueryable<DmsFolderDataEntity> query = session.Query<DmsFolderDataEntity>().Where(f => !f.IsDeleted).Where(range);
                totalCount = query.Count();
                return query.OrderByDescending(order).ThenBy(f => f.FolderId).Skip((System.Math.Max(pageNum, 1) - 1) * pageSize).Take(pageSize).ToList();
            }
        }
    }
}
