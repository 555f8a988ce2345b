using System;
using System.Collections.Generic;
using MelvoZa.Document;

namespace MelvoZa.Services
{
    public partial interface IDocumentManagement
    {
        int GetAllPublishedFileFldByQuery(string token, int pageNum, int pageSize, int userId, string fileName, int isOverdue, string orderField, bool orderDesc, ref List<IEDoc2FilePublish> publishes, ref int totalCount);

        int GetAllPublishedFileFld(string token, out List<IEDoc2FilePublish> filePublishes, out List<IEDoc2FolderPublish> folderPublishes);

        int GetAllPublishedFileFld(string token, string sortField, bool sortDesc, out List<IEDoc2FilePublish> filePublishes, out List<IEDoc2FolderPublish> folderPublishes);

        int GetPublishedFileFldLimit(string token, string sortField, bool sortDesc, int pageSize, int pageIndex, out List<IEDoc2FilePublish> publishes, out int totalCount);

        int CalcOutpublishPerm(bool canUpload, bool canDownload, bool canEdit);

        int CreateFilePublish(string token, List<int> fileIds, DateTime endTime, string name, string password, int permission, int authType, int downloadMaximum, string remark, int downloadTime, int previewTimes, out string code);

        int CreateFolderPublish(string token, int folderId, DateTime endTime, string name, string password, int permission, bool isMail, string fromEmail, string fromEmailSender, int authType, int downloadMaximum, string remark, int downloadTime, out string code);

        int GetFilePublishInfo(string token, int fileId, out IEDoc2FilePublish publish);

        int GetFolderPublishInfo(string token, int folderId, out IEDoc2FolderPublish publish);

        int ChangeFilePublish(string token, string code, DateTime endTime, string name, string password, int authType, int permission, int downloadMaximum, int downloadTime, int previewTimes, string remark);

        int ChangeFolderPublish(string token, int folderId, string code, DateTime endTime, string name, string password, int permission, bool isMail, string email, int authType, string changeFromMail, int publishState, int downloadTime, string remark);

        int CancelFilePublish(string token, string code);

        int CancelFolderPublish(string token, string code);

        int ClearExpireFublishFolder(string token, int expireDays);

        int ClearExpireFublishFile(string token, int expireDays);

        int GetFolderMiniPublishByCode(string token, string code, out IEDoc2FolderMiniPublish miniPublish);

        int CreateFolderMiniPublish(string token, string code, int defaultOperation, string listMode, int pageCount, int viewMode);

        int ChangeFolderMiniPublish(string token, string code, int defaultOperation, string listMode, int pageCount, int viewMode);

        int CancelFolderMiniPublish(string token, string code);
    }
}
