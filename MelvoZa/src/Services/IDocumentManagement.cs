using System;
using System.Collections.Generic;
using MelvoZa.Document;
using MelvoZa.FileAgent;

namespace MelvoZa.Services
{
    /// <summary>
    /// Folders, files and their versions as the website reads them.
    /// </summary>
    public partial interface IDocumentManagement
    {
        int GetFileConversion(string token, int fileId, int fileVerId, int atFileVerId, int requiredPerm, int browserPlatform, out IEDoc2FileConversion fileConversion);

        string GetFileThumbnailByFileId(int fileId);

        int GetFileById(int fileId, out IEDoc2File file);

        int GetFileById(string token, int fileId, out IEDoc2File file);

        int GetFileVerById(int fileVerId, out IEDoc2FileVer fileVer);

        int UndoCreateFileVer(string token, int fileVerId, int fileType);

        int UndoCreateFile(string token, int fileId);

        int GetFileByName(string token, int folderId, string fileName, out IEDoc2File file);

        int CreateFileSubVersion(int regionId, string token, int fileId, long length, string fileName, string fileExtName, int operatorId, out FileVerValueInfo fileVerValueInfo);

        int CreateFileVersion(int regionId, string token, int fileId, long length, string fileName, string fileExtName, int operatorId, out FileVerValueInfo fileVerValueInfo, string strategy = "");

        int SetFileStateNormal(string token, int fileId);

        int CreateFile(int regionId, string token, int folderId, string fileName, string fileRemark, string fileCode, string fileExtName, string contentType, int securityLevelId, long fileSize, bool isSecurity, DateTime? effectiveTime, DateTime? expirationTime, out IEDoc2File file, bool cipherText = false);

        int SendDownloadMessage(string token, int fileId, bool isFolderObj, string userHostAddress, string code = "");

        int SendFileVersionDownloadMessage(string token, int fileId, string userHostAddress = "");

        int SendPreviewMessage(string token, int fileId, string userHostAddress, string code = "");

        int SendPreviewFileVersionMessage(string token, int fileId, string userHostAddress, int fileVerId);

        int SendSecpublishMessage(int fileId, bool isExpiredAt, string expiredAt);

        int GetSecLevelById(string token, int secLevelId, out SecLevel secLevel);

        int GetFolderById(int folderId, out IEDoc2Folder folder);

        int SetFolderPermissions(string token, int folderId, List<MelvoZa.PermCtrl.DocPerm.IDocPermissionEntry> entries);

        int GetFileByFileVerId(int fileVerId, out IEDoc2File file);

        int GetFileByFileVerId(string token, int fileVerId, out IEDoc2File file);

        int UpdateFileVerFileCreateType(string token, int fileVerId, int fileCreateType);

        int CompleteFileverForStrategyUpdate(string token, int fileId, int fileVerId, long fileLength, EdocFileVerUpdateStrategy strategy, string fileMd5, string headMd5, string fileRemark, DateTime modifyTime);

        int CompleteFileverForStrategyUpdate(string token, int fileId, int fileVerId, long fileLength, EdocFileVerUpdateStrategy strategy, string remark = null, DateTime? verTime = null);

        int GetAttachRootId(out int attachRootId);

        int GetPhysicalFileVer(string token, int fileId, int fileVerId, int requiredPermission, out IEDoc2FileVer fileVer);

        int GetFolderSizeChildCount(int folderId, out IFolderSizeChildCacheEntity folderSize, bool refresh);

        int GetChildFolderList(string token, int folderId, out List<IEDoc2Folder> childFolderList);

        int GetChildFileList(string token, int folderId, out List<IEDoc2File> childFileList);

        int GetFileByFileIds(string token, string fileIds, out List<IEDoc2File> fileList);

        int GetFolderPublisInfoByCode(string code, out IEDoc2FolderPublish publish);

        int GetFilePublisInfoByCode(string code, out IEDoc2FilePublish publish);

        int GetPublishFilesByCode(string code, out List<IEDoc2FilePublishDetail> files);

        int GetAttachmentMasterFileId(int fileId, out int masterFileId);

        int ChangePublishFileDownloadTime(string token, string code, string type, int fileId);

        int CheckPublishFileDownloadTimeBatch(string token, string code, string type, List<int> fileIds, ref List<int> enableDownLoadFileIds);

        int GetPublishFewFileNames(int fileId, ref string fileNames);

        int ChangePublishFileDownloadTimeBatch(string token, string code, string type, List<int> fileIds, ref List<int> enableDownLoadFileIds);

        int GetFolderById(string token, int folderId, out IEDoc2Folder folder);

        int GetFolderById(string token, int folderId, out EDoc2FolderInfo folder);

        int GetTopPublicChildFolderList(string token, out List<EDoc2FolderInfoLeft> folderList);

        int GetTopPersonalFolderId(string token, out int personalFolderId);

        int GetTopPersonalChildFolderList(string token, out List<EDoc2FolderInfoLeft> folderList);

        int GetChildFolderList(string token, int folderId, out List<EDoc2FolderInfoLeft> folderList);

        int GetFolderCfgById(string token, int folderId, int cfgKind, ref string cfgValue);

        int SetFolderCfg(string token, int folderId, int cfgKind, string cfgValue);

        int DeleteFoderCfgById(string token, int folderId, int cfgKind);

        bool CheckRepeatedFileNameForbidden(string token, int folderId, bool value, ref int fileNameRepeatDealType);

        int GetFolderUploadType(int folderId, bool value, ref UploadType uploadType, ref int parentFolderId);

        bool IsSecurityFolder(string token, int folderId);

        int GetFolderSizeChildCount(int folderId, out IFolderSizeChildCacheEntity folderSize);

        int GetShortcut(int fileId, out Dictionary<string, object> shortCut);

        int GetFolderChildren(string token, int folderId, int docViewId, string argsXml, out IDocListInfo docList);

        int GetEntyDocViewList(string token, int entryType, int entryId, out List<DocView.DocViewInfo> docViewList);

        bool IsCompanyManagementVisible();

        int GetFileTypes(string token, out Dictionary<string, IFileType> fileTypes);

        int GetIconTypes(string token, out List<IIconType> iconTypes);

        int GetPreviewExtensions(int browserPlatform, ref string[] extensions);

        int DeleteFileType(string token, string extName);

        int SetFileType(string token, string extensionName, string iconTypeName, bool isCustomIconType, string remark, string contentType, bool canExtEdit, bool canLocalPreview);

        void BackgroundOperationLogAddorDelete(string token, string type, string remark, string operation);

        void BackgroundOperationLogUpdate(string token, string type, object oldValue, object newValue, string remark);

        int ZipFileOrFolder(string token, string strJson, FexAgentInfo fexAgentInfo);

        int FexAgentFileSave(string path);

        int GetAllRptFileSizeSort(string token, int pageNum, int pageSize, string searchXml, ref int totalCount, ref List<IEDoc2File> files);

        int GetFilesCountByTime(int folderId, DateTime time);

        int GetFilesNewCount(int folderId, DateTime start, DateTime end);

        int GetFilesNewList(int folderId, DateTime start, DateTime end, out List<IEDoc2File> files);

        int GetFilesNewList(int folderId, DateTime start, DateTime end, int pageNum, int pageSize, string fileName, ref int count, ref List<IEDoc2File> files);

        int GetFilesListByTime(int folderId, DateTime time, int pageNum, int pageSize, string fileName, ref int count, ref List<IEDoc2File> files);

        int GetFileCount(int folderId);

        int GetSpaceUsedList(string folderPath, string format, DateTime start, DateTime end, out List<IEDoc2SpaceUsedEntity> list);

        int GetFolderUserPermission(int userId, int folderId, ref int permission);

        int GetFileTotalSizeByTime(int folderId, DateTime time);

        int GetFileTotalSizeNew(int folderId, DateTime start, DateTime end);

        int GetAllRptFileOperationCount(string token, string sortField, bool sortDesc, int pageNum, int pageSize, string searchString, int folderId, DateTime start, DateTime end, string filesStr, ref int totalCount, ref List<IEDoc2FileOptCount> counts);

        int GetChildFileList(string token, int folderId, int maxCount, string sortField, bool sortDesc, bool recursive, out List<IEDoc2File> childFileList);

        int GetAllAuditFile(string token, int pageNum, int pageSize, out int totalCount, out List<IEDoc2File> files);

        int UpdateWfFileInfo(string token, int fileId, int currentOperatorId, string currentOperatorName);

        int GetFileTypeStatistics(string token, bool isContainChildFolder, int folderId, int pageNum, int pageSize, out int totalCount, out List<IFileTypeStatisticsEntity> statistics);
    }
}
