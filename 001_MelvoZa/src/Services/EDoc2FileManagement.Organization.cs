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
        /// One page of the files (deleted ones left out) that the user (by number or id; any for none) made, whose
        /// name holds FileName, made from LastStartTime until before LastEndTime, sorted by a file column (sortType:
        /// "fileName", "fileCurSize" ...; the time they were made when there is no such column).
        /// </summary>
        public IList<IEDoc2File> SelectPageByfileSearchInfo(FileSearchInfo searchInfo, ref int totalCount)
        {
            int userId = string.IsNullOrEmpty(searchInfo.UserId) ? 0 : int.TryParse(searchInfo.UserId, out int number) ? number
                : _instance.DataProviderManager.UserDataProvider.SelectFirstOrDefault(u => u.ID == searchInfo.UserId)?.IdentityId ?? -1;
            List<DmsFileDataEntity> files = _instance.DataProviderManager.DmsFileDataProvider.Query(f => !f.IsDeleted)
                .Where(f => (userId == 0 || f.FileCreateOperator == userId) && (searchInfo.FileName == null || f.FileName.IndexOf(searchInfo.FileName, StringComparison.OrdinalIgnoreCase) >= 0)
                    && (searchInfo.LastStartTime == null || f.FileCreateTime >= searchInfo.LastStartTime) && (searchInfo.LastEndTime == null || f.FileCreateTime < searchInfo.LastEndTime)).ToList();
            PropertyInfo sortBy = typeof(DmsFileDataEntity).GetProperty(searchInfo.sortType ?? string.Empty, BindingFlags.IgnoreCase | BindingFlags.Public | BindingFlags.Instance)
                ?? typeof(DmsFileDataEntity).GetProperty("FileCreateTime");
            files = (searchInfo.sortDesc ? files.OrderByDescending(f => sortBy.GetValue(f)) : files.OrderBy(f => sortBy.GetValue(f))).ToList();
            totalCount = files.Count;
            return files.Skip((Math.Max(searchInfo.pageNum, 1) - 1) * searchInfo.pageSize).Take(searchInfo.pageSize)
                .Select(f => _instance.DocumentManagement.GetFileById(f.FileId, out IEDoc2File file) == 0 ? file : null).ToList();
        }

        /// <summary>
        /// One page (from 1) of the users' personal top folders, by number.
        /// </summary>
        public List<IEdoc2AllPersonFileFolder> GetAllPersonFolderMapper(int pageIndex, int pageLength, out int total)
        {
            List<DmsFolderDataEntity> folders = _instance.DataProviderManager.DmsFolderDataProvider
                .Query(f => f.ParentFolderId == DocumentManagement.TopPersonalFolderId && !f.IsDeleted).OrderBy(f => f.FolderId).ToList();
            total = folders.Count;
            return folders.Skip((pageIndex - 1) * pageLength).Take(pageLength).Select(f => (IEdoc2AllPersonFileFolder)new Edoc2AllPersonFileFolder
            {
                FolderId = f.FolderId, FolderName = f.FolderName, UserId = f.FolderCreateOperator, UserName = f.FolderCreateOperatorName, FolderSize = f.FolderSize, FolderMaxFolderSize = f.FolderMaxFolderSize
            }).ToList();
        }
    }
}
