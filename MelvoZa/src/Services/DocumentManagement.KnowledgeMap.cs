using System;
using System.Collections.Generic;
using System.Linq;
using MelvoZa.Common;
using MelvoZa.Data.DataEntities;
using MelvoZa.Document;
using MelvoZa.Favor;
using MelvoZa.Statistics;

namespace MelvoZa.Services
{
    /// <summary>
    /// The folders and files a knowledge-map node names, a folder's basic settings, and the personal and team space
    /// reports.
    /// </summary>
    public partial class DocumentManagement
    {
        public int GetMapFolders(string token, int[] folderIds, int viewId, string argsXml, out IDocListInfo docListInfo)
        {
            return MapList(token, folderIds.Select(GetFolderEntity).Where(f => f != null).Select(ToFolderDict), Enumerable.Empty<Dictionary<string, object>>(), out docListInfo);
        }

        public int GetMapFiles(string token, int[] fileIds, int viewId, string argsXml, out IDocListInfo docListInfo)
        {
            return MapList(token, Enumerable.Empty<Dictionary<string, object>>(), fileIds.Select(GetFileEntity).Where(f => f != null).Select(ToFileDict), out docListInfo);
        }

        /// <summary>
        /// The folders and files among the token's user's favorites in the category mnParentId.
        /// </summary>
        public int GetMapFavors(string token, int mnParentId, int mnPermission, int viewId, string argsXml, out IDocListInfo docListInfo)
        {
            _instance.SystemManagement.GetFavoritesByParentId(token, mnParentId, mnPermission, out List<IFavoriteEntity> favorites);
            Func<int, IEnumerable<int>> idsOf = type => favorites.Where(f => f.FvType == type).Select(f => int.TryParse(f.FvData, out int id) ? id : 0);
            return MapList(token, idsOf(EDoc2FavorateType.OpenBox).Select(GetFolderEntity).Where(f => f != null).Select(ToFolderDict),
                idsOf(EDoc2FavorateType.OpenFile).Select(GetFileEntity).Where(f => f != null).Select(ToFileDict), out docListInfo);
        }

        private int MapList(string token, IEnumerable<Dictionary<string, object>> folders, IEnumerable<Dictionary<string, object>> files, out IDocListInfo docListInfo)
        {
            docListInfo = null;
            int result = CheckToken(token);
            if (result == (int)EDocErrorCode.Success)
            {
                docListInfo = new IDocListInfo { FoldersInfo = folders.ToList(), FilesInfo = files.ToList(), InfoItems = ListColumns(), Settings = new Dictionary<string, object>() };
            }
            return result;
        }

        /// <summary>
        /// Sets the folder's name (refused as RenameFolder refuses it), code, remark, size limits, forbidden
        /// extensions and security level.
        /// </summary>
        public int UpdateFolderInfo(string token, int folderId, string folderName, string folderCode, string remark, long maxFolderSize, long maxFileSize, long alertSize, string forbiddenFileExtensions, int accessLimit, int securityLevelId, int extensionVerifyType)
        {
            DmsFolderDataEntity folder = GetFolderEntity(folderId);
            int result = folder == null ? EDoc2WebCode.DS_FolderNotFound : folder.FolderName == folderName ? CheckToken(token) : RenameFolder(token, folderId, folderName);
            if (result == (int)EDocErrorCode.Success)
            {
                folder = GetFolderEntity(folderId);
                folder.FolderCode = folderCode;
                folder.FolderRemark = remark;
                folder.FolderMaxFolderSize = maxFolderSize;
                folder.FolderMaxFileSize = maxFileSize;
                folder.FolderAlertSize = alertSize;
                folder.FolderForbiddenFileExtensions = forbiddenFileExtensions;
                folder.FolderExtensionVerifyType = extensionVerifyType;
                folder.SecurityLevelId = securityLevelId;
                _instance.DataProviderManager.DmsFolderDataProvider.Update(folder);
            }
            return result;
        }

        /// <summary>
        /// The folder settings (table DmsFolderCfg) that say whether a folder forbids repeated file names, and which
        /// upload type it prescribes.
        /// </summary>
        private const int RepeatedFileNameCfgKind = 4, UploadTypeCfgKind = 5;

        public int SetRepeatedFileNameForbidden(string token, int folderId, bool repeatedFileNameForbidden)
        {
            return SetFolderCfg(token, folderId, RepeatedFileNameCfgKind, repeatedFileNameForbidden.ToString());
        }

        /// <summary>
        /// The folder prescribes an upload type (one of GetUploadTypes; InvalidArgument for another).
        /// </summary>
        public int SetFolderUploadType(string token, int folderId, int uploadType)
        {
            GetUploadTypes(out List<UploadType> uploadTypes);
            return uploadTypes.Any(t => t.Id == uploadType) ? SetFolderCfg(token, folderId, UploadTypeCfgKind, uploadType.ToString()) : (int)EDocErrorCode.InvalidArgument;
        }

        private string FolderCfgValue(int folderId, int cfgKind)
        {
            return _instance.DataProviderManager.FolderCfgDataProvider.SelectFirstOrDefault(c => c.FolderId == folderId && c.CfgKind == cfgKind)?.CfgValue;
        }

        /// <summary>
        /// The setting of the kind on the folder or the nearest folder above it that has one (setOn that folder; 0
        /// and null when none has).
        /// </summary>
        private string NearestFolderCfg(int folderId, int cfgKind, out int setOn)
        {
            for (DmsFolderDataEntity folder = GetFolderEntity(folderId); folder != null; folder = folder.ParentFolderId == 0 ? null : GetFolderEntity(folder.ParentFolderId))
            {
                string value = FolderCfgValue(folder.FolderId, cfgKind);
                if (value != null)
                {
                    setOn = folder.FolderId;
                    return value;
                }
            }
            setOn = 0;
            return null;
        }

        /// <summary>
        /// One page of the personal folders of the users of the department (by its number; only users in the Normal
        /// state unless userState is another), used between the percents, sorted by a folder column.
        /// </summary>
        public int GetDeptUsersPersonalSpaceList(string token, string sortField, bool sortDesc, int pageNum, int pageSize, int deptId, string percentStart, string percentEnd, bool includeChildDept, int userState, out int totalCount, out List<IEDoc2Folder> folders)
        {
            string department = _instance.DataProviderManager.DepartmentDataProvider.SelectByPrimaryKeys(deptId)?.ID;
            var owners = _instance.DataProviderManager.UserDataProvider.Query(u => u.MainDepartmentId == department)
                .Where(u => userState != (int)Dto.Org.UserStatus.Normal || u.Status == userState).Select(u => u.IdentityId).ToList();
            return PersonalSpacePage(token, SpaceFolders(TopPersonalFolderId, percentStart, percentEnd).Where(f => owners.Contains(f.FolderCreateOperator)), sortField, sortDesc, pageNum, pageSize, out totalCount, out folders);
        }

        /// <summary>
        /// One page of the personal folders of the users listed ("2,5"; all for none), used between the percents,
        /// sorted by a folder column.
        /// </summary>
        public int GetUserPersonalSpaceList(string token, string sortField, bool sortDesc, int pageNum, int pageSize, string userIds, string percentStart, string percentEnd, out int totalCount, out List<IEDoc2Folder> folders, string keyWord)
        {
            int[] owners = (userIds ?? string.Empty).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(int.Parse).ToArray();
            return PersonalSpacePage(token, SpaceFolders(TopPersonalFolderId, percentStart, percentEnd).Where(f => owners.Length == 0 || owners.Contains(f.FolderCreateOperator)), sortField, sortDesc, pageNum, pageSize, out totalCount, out folders);
        }

        /// <summary>
        /// How many personal folders are used from percentStart (included) to percentEnd (excluded; no end when empty).
        /// </summary>
        public int GetUserPersonalSpaceCountByUsagePercent(string token, string percentStart, string percentEnd, ref int count)
        {
            count = SpaceFolders(TopPersonalFolderId, percentStart, percentEnd).Count();
            return CheckToken(token);
        }

        private IEnumerable<DmsFolderDataEntity> SpaceFolders(int topFolderId, string percentStart, string percentEnd)
        {
            double start = double.TryParse(percentStart, out double s) ? s : double.MinValue;
            double end = double.TryParse(percentEnd, out double e) ? e : double.MaxValue;
            return _instance.DataProviderManager.DmsFolderDataProvider.Query(f => f.ParentFolderId == topFolderId && !f.IsDeleted)
                .Where(f => (f.FolderMaxFolderSize > 0 ? f.FolderSize * 100.0 / f.FolderMaxFolderSize : 0) is double used && used >= start && used < end);
        }

        private int PersonalSpacePage(string token, IEnumerable<DmsFolderDataEntity> found, string sortField, bool sortDesc, int pageNum, int pageSize, out int totalCount, out List<IEDoc2Folder> folders)
        {
            System.Reflection.PropertyInfo sortBy = typeof(DmsFolderDataEntity).GetProperty(sortField ?? string.Empty, System.Reflection.BindingFlags.IgnoreCase | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance)
                ?? typeof(DmsFolderDataEntity).GetProperty("FolderName");
            List<DmsFolderDataEntity> sorted = (sortDesc ? found.OrderByDescending(f => sortBy.GetValue(f)) : found.OrderBy(f => sortBy.GetValue(f))).ToList();
            totalCount = sorted.Count;
            folders = sorted.Skip((Math.Max(pageNum, 1) - 1) * pageSize).Take(pageSize).Select(f =>
            {
                IEDoc2Folder folder = ToFolder(f);
                folder.FolderOwnerId = f.FolderCreateOperator;
                return folder;
            }).ToList();
            return CheckToken(token);
        }

        /// <summary>
        /// How many team folders are used from percentStart (included) to percentEnd (excluded; no end when empty).
        /// </summary>
        public int GetTeamSpaceCountByUsagePercent(string token, string percentStart, string percentEnd, ref int count)
        {
            count = SpaceFolders(TopTeamFolderId, percentStart, percentEnd).Count();
            return CheckToken(token);
        }

        /// <summary>
        /// Sets the size limit of the team's folder (0: none).
        /// </summary>
        public int UpdateTeamFolderMaxSize(string token, int teamId, long maxSize, int folderId)
        {
            DmsFolderDataEntity folder = GetFolderEntity(folderId);
            int result = folder == null ? EDoc2WebCode.DS_FolderNotFound : CheckToken(token);
            if (result == (int)EDocErrorCode.Success)
            {
                folder.FolderMaxFolderSize = maxSize;
                _instance.DataProviderManager.DmsFolderDataProvider.Update(folder);
            }
            return result;
        }
    }
}
