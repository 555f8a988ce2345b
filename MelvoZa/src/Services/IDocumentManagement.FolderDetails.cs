using System;
using System.Collections.Generic;
using MelvoZa.Document;
using MelvoZa.PermCtrl.DocPerm;

namespace MelvoZa.Services
{
    /// <summary>
    /// Folder details: top-level folders, what a user created, shortcuts, inner links, upload types, custom operations.
    /// </summary>
    public partial interface IDocumentManagement
    {
        int GetAllOwnerCreateItems(string token, int pageNum, int pageSize, string fileName, DateTime startTime, DateTime endTime, out int totalCount, out List<IEDoc2File> files, out List<IEDoc2Folder> folders);

        int GetAllOwnerCreateItems(string token, int pageNum, int pageSize, string fileName, DateTime startTime, DateTime endTime, string sortField, bool sortDesc, out int totalCount, out List<IEDoc2File> files, out List<IEDoc2Folder> folders);

        int GetTopLevelFolderList(string token, out List<IEDoc2Folder> list);

        int DeleteTopLevelFolder(string token, int folderId);

        int CreateFile(int currentVerNo, int operatorId, string operatorName, int parentFolderId, string fileName, string fileRemark, string fileCode, string fileExtName, string contentType, int securityLevelId, long fileSize, bool isNeedWf, int fileType, DateTime createTime, out IEDoc2File file, out long fileLastVerId);

        int CreateShortcut(string token, int fileId, int entryId, int entryType, string config);

        int SendInnerLinkMessage(string token, int entryId, int entryType, string userInfo, string message);

        int InsertDownloadDesc(string token, string userName, int fileId, int optType, string downloadDesc);

        int GetUploadTypes(out List<UploadType> uploadTypes);

        int GetCustomOperationUrl(string token, int entryId, int entryType, out string url, out bool newWindow, int operationType = 0);

        int CopyAsync(string token, int[] folderIds, int[] fileIds, int targetFolderId, bool copyMetadata, bool copyPermission, ref string attachmentName);

        int GetAllUserPermissionInFolder(string token, int folderId, out List<IDocPermissionEntry> permissions);

        int GetAllUserPermissionInFile(string token, int fileId, out List<IDocPermissionEntry> permissions);

        int GetTemplatePermissionByOwnerId(int ownerId, out List<IPermissionTemplate> templates);

        int GetSuccessionPermissionTemplateId(string token, int folderId, out int templateId);

        int GeneratePdfAttachment(string token, int fileId);
    }
}
