using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using MelvoZa.Data;
using MelvoZa.Document;
using MelvoZa.Dto.Org;
using MelvoZa.Log;
using MelvoZa.Website;

namespace MelvoZa.ESProvider.Report
{
    /// <summary>
    /// The report of the operations each user made between two times: files and folders created, downloads and
    /// previews (from the operation log), new versions, shares, and favourites.
    /// </summary>
    public static class UserOperationAnalyzeProvider
    {
        /// <summary>
        /// One page (pageNum from 1) of the rows of the user (userId, or -1), of the users of the department and
        /// those below it (deptId, or -1), or of all users, sorted by the column sortField names (the user's name for
        /// none); and how many rows there are.
        /// </summary>
        public static Tuple<List<IEDoc2UserOptCount>, int> GetUserOperationAnalyzeByCondition(int pageNum, int pageSize, string sortField, bool sortDesc, int userId, int deptId, DateTime beginTime, DateTime endTime)
        {
            DataProviderManager data = WebsiteUtility.Instance.DataProviderManager;
            List<UserInfo> deptUsers = null;
            if (deptId != -1)
            {
                WebsiteUtility.Instance.OrgnizationManagement.GetChildUsersInDepartment(deptId, true, out deptUsers);
            }
            var users = data.UserDataProvider.Select()
                .Where(u => (userId == -1 || u.IdentityId == userId) && (deptUsers == null || deptUsers.Any(d => d.IdentityId == u.IdentityId)))
                .ToList();
            var logs = data.LogOperationDataProvider.Query(l => l.OptTime >= beginTime && l.OptTime < endTime).ToLookup(l => l.UserId);
            var files = data.DmsFileDataProvider.Query(f => f.FileCreateTime >= beginTime && f.FileCreateTime < endTime).ToLookup(f => f.FileCreateOperator);
            var folders = data.DmsFolderDataProvider.Query(f => f.FolderCreateTime >= beginTime && f.FolderCreateTime < endTime).ToLookup(f => f.FolderCreateOperator);
            var versions = data.DmsFileVerDataProvider.Query(v => v.FileVerCreateTime >= beginTime && v.FileVerCreateTime < endTime && (v.FileVerNum > 1 || v.FileSubVerNum > 0)).ToLookup(v => v.FileVerCreateOperator);
            var shares = data.DmsShareDataProvider.Query(s => s.ShareTime >= beginTime && s.ShareTime < endTime).ToLookup(s => s.UserId);
            var favorites = data.DmsFavoriteDataProvider.Select().ToLookup(f => f.UserId);
            List<IEDoc2UserOptCount> rows = users.Select(u => (IEDoc2UserOptCount)new EDoc2UserOptCount
            {
                UserId = u.IdentityId,
                UserName = u.Name,
                CreateFileCount = files[u.IdentityId].Count(),
                CreateFolderCount = folders[u.IdentityId].Count(),
                DownloadFileCount = logs[u.IdentityId].Count(l => l.OptType == (int)LogOperationType.FileDownload),
                PreviewFileCount = logs[u.IdentityId].Count(l => l.OptType == (int)LogOperationType.FilePreview),
                UpdateFileCount = versions[u.IdentityId].Count(),
                SharedCount = shares[u.IdentityId].Count(),
                CollectCount = favorites[u.IdentityId].Count()
            }).ToList();
            PropertyInfo sortBy = typeof(EDoc2UserOptCount).GetProperty(sortField ?? string.Empty, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase)
                ?? typeof(EDoc2UserOptCount).GetProperty(nameof(EDoc2UserOptCount.UserName));
            rows = (sortDesc ? rows.OrderByDescending(r => sortBy.GetValue(r)) : rows.OrderBy(r => sortBy.GetValue(r))).ToList();
            return Tuple.Create(rows.Skip((Math.Max(pageNum, 1) - 1) * pageSize).Take(pageSize).ToList(), rows.Count);
        }
    }
}
