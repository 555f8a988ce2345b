using System;
using System.Collections.Generic;
using MelvoZa.Document;
using MelvoZa.Dto.Org;
using MelvoZa.PermCtrl.DocPerm;
using MelvoZa.Team;

namespace MelvoZa.Services
{
    /// <summary>
    /// Folders and the operations on folders and files: create, rename, move, copy, delete, lists.
    /// </summary>
    public partial interface IDocumentManagement
    {
        int GetTopPersonalFolderId(UserInfo user, out int personalFolderId);

        int GetTopPublicFolderId(string token, out int publicFolderId);

        int NewCheckFolderPermission(int userId, IEDoc2Folder folder, int permission);

        int GetFolderChildren(string token, int folderId, string argsXml, out IEDoc2Folder folder, out Dictionary<string, object> thisFolder, out IDocListInfo docList, bool noCalcPerm);

        int GetPersonFolderChildren(string token, int folderId, string argsXml, out IEDoc2Folder folder, out Dictionary<string, object> thisFolder, out IDocListInfo docList);

        int GetDissolvedTeamFolderChildren(string token, int folderId, int docViewId, string argsXml, out IEDoc2Folder folder, out Dictionary<string, object> thisFolder, out List<DocView.DocViewInfo> docViewInfos, out IDocListInfo docList);

        int GetTeamChildren(string token, int folderId, string sortName, bool sortDesc, int pageSize, int pageNum, out int total, out List<TeamInfo> teamList);

        int GetNewTeamChildren(string token, int folderId, string sortName, bool sortDesc, int pageSize, int pageNum, out int total, out List<TeamInfo> teamList);

        int GetTeamUserCount(string token, int teamId, out int writeCount, out int readCount);

        int GetTeamFolderMaxSizeDefault(string token, ref long maxSize);

        int ExistsFile(string token, int folderId, string fileName, bool recursive, out IEDoc2File file);

        int GetChildFileList(string token, int userId, int folderId, string onlyShowFileType, int pageNum, int pageSize, string sortField, bool sortDesc, ref int totalCount, ref List<IEDoc2File> files);

        int ExistsFileForLike(string token, int folderId, string fileName, bool recursive, string onlyShowFileType, bool onlyFiles, int pageSize, int pageNum, ref int totalCount, ref List<IEDoc2File> files, bool likeName, string showFileTypes);

        int CreateFolder(string token, int parentFolderId, string folderName, string folderCode, long maxFolderSize, long maxFileSize, long alertSize, string folderRemark, string forbiddenFileExtensions, int securityLevelId, out IEDoc2Folder folder, string userDefined = "");

        int CreateRootFolder(string token, string folderName, string folderCode, string folderRemark);

        int GetRootFolderList(string token, string folderName, int pageNum, int pageSize, string sortField, bool sortDesc, out int totalCount, out List<EDoc2FolderInfo> folderList);

        int RenameFolder(string token, int folderId, string newName);

        int RenameFile(string token, int fileId, string newName, string newRemark);

        int GetFileUserPermission(string token, int fileId, out int permission);

        int MoveAsync(string token, int[] folderIds, int[] fileIds, int targetFolderId, bool ignorePermission, out string taskId);

        int MoveIgnorePermAsync(string token, int operatorId, string operatorName, int[] folderIds, int[] fileIds, int targetFolderId, bool keepPermission, out string taskId);

        int CopyAsync(string token, int[] folderIds, int[] fileIds, int targetFolderId, bool copyMetadata, bool copyPermission, bool copyCustomEvents, int shareId, out string taskId);

        int DeleteAsync(string token, int[] folderIds, int[] fileIds, bool toRecycleBin, out string taskId);

        int DeleteFile(string token, int fileId, bool toRecycleBin, string reason = null, string remark = null);

        int GetSecurityLevel(int securityLevelId, out string levelName);

        int GetFilePublishByCode(string code, out IEDoc2FilePublish publish);

        int SetFolderSize(int folderId, IFolderSizeChildCacheEntity folderSize);

        int GetDeleteFolderSizeChildCount(string token, int folderId, out IFolderSizeChildCacheEntity folderSize);

        int GetDeleteFolderSizeChildCountByPath(string token, string path, out IFolderSizeChildCacheEntity folderSize);

        int GetChildFolderListByUserId(string token, int folderId, int userId, out List<IEDoc2Folder> folders);

        int GetFolderIsArcFolder(string token, int folderId, ref bool isArcFolder);

        int GetFileVersionContent(string token, int fileVerId, out string content);

        int FileVersionContentTypeCheck(string extension);

        int SetFilePermissions(string token, int fileId, List<IDocPermissionEntry> addEntries, List<IDocPermissionEntry> deleteEntries, List<IDocPermissionEntry> updateEntries, bool recursive);

        int GetOfflineAllPerms(string token, string objectType, int objectId, out List<IEDoc2OfflinePerm> perms);

        int SetOfflinePerms(string token, string objectType, List<IEDoc2OfflinePerm> addPerms, List<IEDoc2OfflinePerm> deletePerms, List<IEDoc2OfflinePerm> updatePerms);

        int GetFolderOfflinePerm(string token, int folderId, out bool offlineEnable);

        int GetPagedRecycleBin(string token, int pageNum, int pageSize, string pageType, string orderField, bool orderDesc, string searchKey, out int outPageSize, out int childFolderCount, out int childFileCount, out int totalEntryCount, out List<IEDoc2Folder> folders, out List<IEDoc2File> files);

        int ClearAllAsync(string token, out string taskId);

        int ClearAllFileAsync(string token, string path, out string taskId);

        int ClearAsync(string token, int[] folderIds, int[] fileIds, out string taskId);

        int ClearAsyncBack(string token, int[] folderIds, int[] fileIds, out string taskId);

        int RestoreAsync(string token, int[] folderIds, int[] fileIds, int targetFolderId, bool keepPermission, out string taskId);

        int RestoreAsync(string token, int[] folderIds, int[] fileIds, out string taskId);
    }
}
