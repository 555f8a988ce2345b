using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using MelvoZa.Data.DataEntities;
using MelvoZa.Document;

namespace MelvoZa.Services
{
    public partial class EDoc2FileManagement
    {
        /// <summary>
        /// One page of the files (not deleted) that the user (by number; any user when none is given) made, whose
        /// name holds FileName and that were made from LastStartTime until before LastEndTime, ordered by the column
        /// sortType names (the time they were made when it names none).
        /// </summary>
        public IList<IEDoc2File> SelectPageByfileSearchInfo(FileSearchInfo searchInfo, ref int totalCount)
        {
            int.TryParse(searchInfo.UserId, out int creator);
            IEnumerable<DmsFileDataEntity> files = _instance.DataProviderManager.DmsFileDataProvider.Query(f => !f.IsDeleted)
                .Where(f => searchInfo.UserId == null || f.FileCreateOperator == creator)
                .Where(f => searchInfo.FileName == null || (f.FileName ?? string.Empty).Contains(searchInfo.FileName))
                .Where(f => searchInfo.LastStartTime == null || (f.FileCreateTime >= searchInfo.LastStartTime && f.FileCreateTime < searchInfo.LastEndTime))
                .ToList();
            totalCount = files.Count();
            PropertyInfo column = string.IsNullOrEmpty(searchInfo.sortType) ? null : typeof(DmsFileDataEntity).GetProperty(searchInfo.sortType, BindingFlags.IgnoreCase | BindingFlags.Public | BindingFlags.Instance);
            Func<DmsFileDataEntity, object> key = f => column == null ? f.FileCreateTime : column.GetValue(f);
            files = searchInfo.sortDesc ? files.OrderByDescending(key) : files.OrderBy(key);
            return files.Skip((Math.Max(searchInfo.pageNum, 1) - 1) * searchInfo.pageSize).Take(searchInfo.pageSize)
                .Select(f => _instance.DocumentManagement.GetFileById(f.FileId, out IEDoc2File file) == 0 ? file : null).ToList();
        }

        /// <summary>
        /// One page (1-based) of the users' personal top folders, in the order they were made.
        /// </summary>
        public List<IEdoc2AllPersonFileFolder> GetAllPersonFolderMapper(int pageIndex, int pageLength, out int total)
        {
            List<DmsFolderDataEntity> folders = _instance.DataProviderManager.DmsFolderDataProvider.Query(f => f.ParentFolderId == DocumentManagement.TopPersonalFolderId && !f.IsDeleted)
                .OrderBy(f => f.FolderId).ToList();
            total = folders.Count;
            return folders.Skip((pageIndex - 1) * pageLength).Take(pageLength).Select(f => new IEdoc2AllPersonFileFolder
            {
                FolderId = f.FolderId,
                FolderName = f.FolderName,
                UserId = f.FolderCreateOperator,
                UserName = f.FolderCreateOperatorName,
                FolderSize = f.FolderSize,
                FolderMaxFolderSize = f.FolderMaxFolderSize,
                FolderCreateTime = f.FolderCreateTime
            }).ToList();
        }
    }
}
