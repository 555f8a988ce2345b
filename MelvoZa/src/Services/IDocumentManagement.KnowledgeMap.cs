using System;
using System.Collections.Generic;
using MelvoZa.Document;
using MelvoZa.Statistics;

namespace MelvoZa.Services
{
    /// <summary>
    /// The knowledge-map document lists, a folder's basic settings, and the personal and team space reports.
    /// </summary>
    public partial interface IDocumentManagement
    {
        int GetMapFolders(string token, int[] folderIds, int viewId, string argsXml, out IDocListInfo docListInfo);

        int GetMapFiles(string token, int[] fileIds, int viewId, string argsXml, out IDocListInfo docListInfo);

        int GetMapFavors(string token, int mnParentId, int mnPermission, int viewId, string argsXml, out IDocListInfo docListInfo);

        int UpdateFolderInfo(string token, int folderId, string folderName, string folderCode, string remark, long maxFolderSize, long maxFileSize, long alertSize, string forbiddenFileExtensions, int accessLimit, int securityLevelId, int extensionVerifyType);

        int SetRepeatedFileNameForbidden(string token, int folderId, bool repeatedFileNameForbidden);

        int SetFolderUploadType(string token, int folderId, int uploadType);

        int GetDeptUsersPersonalSpaceList(string token, string sortField, bool sortDesc, int pageNum, int pageSize, int deptId, string percentStart, string percentEnd, bool includeChildDept, int userState, out int totalCount, out List<IEDoc2Folder> folders);

        int GetUserPersonalSpaceList(string token, string sortField, bool sortDesc, int pageNum, int pageSize, string userIds, string percentStart, string percentEnd, out int totalCount, out List<IEDoc2Folder> folders, string keyWord);

        int GetUserPersonalSpaceCountByUsagePercent(string token, string percentStart, string percentEnd, ref int count);

        int GetTeamSpaceCountByUsagePercent(string token, string percentStart, string percentEnd, ref int count);

        int GetTeamSpaceListExceptQuited(string token, int pageNum, int pageSize, string sortField, bool sortDesc, string teamName, int ownerId, int userId, out int totalCount, out List<IRptTeamFolderAndUserCount> teams);

        int SearchTeamSpaceListExceptQuited(string token, int pageNum, int pageSize, string sortField, bool sortDesc, string teamName, string creatorIds, int userId, DateTime? createStart, DateTime? createEnd, long startSize, long endSize, int teamState, out int totalCount, out List<IRptTeamFolderAndUserCount> teams);

        int UpdateTeamFolderMaxSize(string token, int teamId, long maxSize, int folderId);
    }
}
