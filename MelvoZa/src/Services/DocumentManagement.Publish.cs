using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using MelvoZa.Common;
using MelvoZa.Data.DataEntities;
using MelvoZa.Document;

namespace MelvoZa.Services
{
    /// <summary>
    /// The lists of publications (table DmsPublish): all of them, by publisher, name and expiry, and the signed-in
    /// user's own, sorted by a column (its property name; Publish_BeginTime when it has none of that name).
    /// </summary>
    public partial class DocumentManagement
    {
        /// <summary>
        /// A page (from 1) of all publications: of the publisher userId (all when 0), whose name holds fileName,
        /// expired (isOverdue 1), not expired (2) or both (else); and how many there are.
        /// </summary>
        public int GetAllPublishedFileFldByQuery(string token, int pageNum, int pageSize, int userId, string fileName, int isOverdue, string orderField, bool orderDesc, ref List<IEDoc2FilePublish> publishes, ref int totalCount)
        {
            int result = CheckToken(token);
            if (result != (int)EDocErrorCode.Success)
            {
                return result;
            }
            DateTime now = DateTime.Now;
            List<DmsPublishDataEntity> found = Sorted(_instance.DataProviderManager.DmsPublishDataProvider.Select()
                .Where(p => (userId <= 0 || p.UserId == userId) && (string.IsNullOrEmpty(fileName) || (p.Publish_Name ?? string.Empty).Contains(fileName)))
                .Where(p => isOverdue == 1 ? p.Publish_EndTime < now : isOverdue != 2 || p.Publish_EndTime >= now), orderField, orderDesc);
            totalCount = found.Count;
            publishes = found.Skip((Math.Max(pageNum, 1) - 1) * pageSize).Take(pageSize).Select(ToFilePublish).ToList();
            return result;
        }

        /// <summary>
        /// The signed-in user's publications of files and of folders, newest first.
        /// </summary>
        public int GetAllPublishedFileFld(string token, out List<IEDoc2FilePublish> filePublishes, out List<IEDoc2FolderPublish> folderPublishes)
        {
            return GetAllPublishedFileFld(token, "Publish_BeginTime", true, out filePublishes, out folderPublishes);
        }

        public int GetAllPublishedFileFld(string token, string sortField, bool sortDesc, out List<IEDoc2FilePublish> filePublishes, out List<IEDoc2FolderPublish> folderPublishes)
        {
            filePublishes = null;
            folderPublishes = null;
            int result = OwnPublishes(token, sortField, sortDesc, out List<DmsPublishDataEntity> own);
            if (result == (int)EDocErrorCode.Success)
            {
                filePublishes = own.Where(p => p.Publish_DocType != 1).Select(ToFilePublish).ToList();
                folderPublishes = own.Where(p => p.Publish_DocType == 1).Select(ToFolderPublish).ToList();
            }
            return result;
        }

        /// <summary>
        /// A page (from 1) of the signed-in user's publications, of files and of folders, and how many there are.
        /// </summary>
        public int GetPublishedFileFldLimit(string token, string sortField, bool sortDesc, int pageSize, int pageIndex, out List<IEDoc2FilePublish> publishes, out int totalCount)
        {
            publishes = new List<IEDoc2FilePublish>();
            int result = OwnPublishes(token, sortField, sortDesc, out List<DmsPublishDataEntity> own);
            totalCount = own?.Count ?? 0;
            if (result == (int)EDocErrorCode.Success)
            {
                publishes = own.Skip((Math.Max(pageIndex, 1) - 1) * pageSize).Take(pageSize).Select(ToFilePublish).ToList();
            }
            return result;
        }

        private int OwnPublishes(string token, string sortField, bool sortDesc, out List<DmsPublishDataEntity> publishes)
        {
            publishes = null;
            UserInfoOf(token, out int userId, out int result);
            if (result == (int)EDocErrorCode.Success)
            {
                publishes = Sorted(_instance.DataProviderManager.DmsPublishDataProvider.Query(p => p.UserId == userId), sortField, sortDesc);
            }
            return result;
        }

        private static List<DmsPublishDataEntity> Sorted(IEnumerable<DmsPublishDataEntity> publishes, string sortField, bool sortDesc)
        {
            PropertyInfo property = typeof(DmsPublishDataEntity).GetProperty(sortField ?? string.Empty) ?? typeof(DmsPublishDataEntity).GetProperty("Publish_BeginTime");
            return (sortDesc ? publishes.OrderByDescending(p => property.GetValue(p)) : publishes.OrderBy(p => property.GetValue(p))).ToList();
        }

        private IEDoc2FilePublish ToFilePublish(DmsPublishDataEntity p)
        {
            return new EDoc2FilePublish
            {
                PublishId = p.PublishId, Publish_Code = p.Publish_Code, Publish_DocType = p.Publish_DocType, Publish_DocId = p.Publish_DocId, Publish_DocNum = p.Publish_DocNum,
                Publish_DocName = p.Publish_DocType == 1 ? GetFolderEntity(p.FolderId)?.FolderName : GetFileEntity(p.Publish_DocId)?.FileName,
                FolderId = p.FolderId, Publish_Name = p.Publish_Name, UserId = p.UserId, UserName = p.UserName, Publish_BeginTime = p.Publish_BeginTime,
                Publish_EndTime = p.Publish_EndTime, Publish_Permission = p.Publish_Permission, PublishAuthType = p.PublishAuthType, Publish_Password = p.Publish_Password,
                Publish_Recursive = p.Publish_Recursive, Publish_RefuseFolderIds = p.Publish_RefuseFolderIds, Publish_RefuseFileIds = p.Publish_RefuseFileIds,
                Publish_Remark = p.Publish_Remark, Publish_DownLoadTime = p.Publish_DownLoadTime, Publish_PreviewTimes = p.Publish_PreviewTimes
            };
        }

        private IEDoc2FolderPublish ToFolderPublish(DmsPublishDataEntity p)
        {
            return new EDoc2FolderPublish
            {
                PublishId = p.PublishId, Publish_Code = p.Publish_Code, FolderId = p.FolderId, Publish_Name = p.Publish_Name, UserId = p.UserId, UserName = p.UserName,
                Publish_BeginTime = p.Publish_BeginTime, Publish_EndTime = p.Publish_EndTime, Publish_Permission = p.Publish_Permission, PublishAuthType = p.PublishAuthType,
                Publish_Password = p.Publish_Password, Publish_Recursive = p.Publish_Recursive, Publish_RefuseFolderIds = p.Publish_RefuseFolderIds,
                Publish_RefuseFileIds = p.Publish_RefuseFileIds, Publish_Remark = p.Publish_Remark, Publish_DownLoadTime = p.Publish_DownLoadTime
            };
        }

        /// <summary>
        /// The permission a publication grants: preview always, download (32), edit (16) and upload (4) when asked.
        /// </summary>
        public int CalcOutpublishPerm(bool canUpload, bool canDownload, bool canEdit)
        {
            return (int)EnumPermission.Preview | (canDownload ? (int)EnumPermission.DownLoad : 0) | (canEdit ? 16 : 0) | (canUpload ? 4 : 0);
        }

        /// <summary>
        /// Publishes the files (a code starting with A); InvalidArgument when one of them is missing.
        /// </summary>
        public int CreateFilePublish(string token, List<int> fileIds, DateTime endTime, string name, string password, int permission, int authType, int downloadMaximum, string remark, int downloadTime, int previewTimes, out string code)
        {
            code = null;
            List<DmsFileDataEntity> files = fileIds.Select(GetFileEntity).ToList();
            if (files.Any(f => f == null))
            {
                return (int)EDocErrorCode.InvalidArgument;
            }
            int result = NewPublish(token, "A", 2, files[0].FileId, files.Count, files[0].ParentFolderId, string.IsNullOrEmpty(name) ? files[0].FileName : name, endTime, password, permission, authType, remark, downloadTime, previewTimes, out code);
            foreach (DmsFileDataEntity file in result == (int)EDocErrorCode.Success ? files : new List<DmsFileDataEntity>())
            {
                _instance.DataProviderManager.DmsPublishFileDataProvider.Insert(new DmsPublishFileDataEntity { Publish_Code = code, FileId = file.FileId });
            }
            return result;
        }

        /// <summary>
        /// Publishes the folder with what is in it (a code starting with B); InvalidArgument when it is missing.
        /// </summary>
        public int CreateFolderPublish(string token, int folderId, DateTime endTime, string name, string password, int permission, bool isMail, string fromEmail, string fromEmailSender, int authType, int downloadMaximum, string remark, int downloadTime, out string code)
        {
            code = null;
            DmsFolderDataEntity folder = GetFolderEntity(folderId);
            if (folder == null)
            {
                return (int)EDocErrorCode.InvalidArgument;
            }
            return NewPublish(token, "B", 1, folderId, 1, folderId, string.IsNullOrEmpty(name) ? folder.FolderName : name, endTime, password, permission, authType, remark, downloadTime, -1, out code);
        }

        private int NewPublish(string token, string prefix, int docType, int docId, int docNum, int folderId, string name, DateTime endTime, string password, int permission, int authType, string remark, int downloadTime, int previewTimes, out string code)
        {
            code = null;
            Dto.Org.UserInfo user;
            int result = _instance.OrgnizationManagement.GetCurrentUserInfo(token, out user);
            if (result != (int)EDocErrorCode.Success)
            {
                return result;
            }
            code = prefix + Guid.NewGuid().ToString("N");
            _instance.DataProviderManager.DmsPublishDataProvider.Insert(new DmsPublishDataEntity
            {
                Publish_Code = code, Publish_DocType = docType, Publish_DocId = docId, Publish_DocNum = docNum, FolderId = folderId, Publish_Name = name,
                UserId = user.IdentityId, UserName = user.Name, Publish_BeginTime = DateTime.Now, Publish_EndTime = endTime, Publish_Permission = permission,
                PublishAuthType = authType, Publish_Password = password, Publish_Recursive = true, Publish_Remark = remark, Publish_DownLoadTime = downloadTime,
                Publish_PreviewTimes = previewTimes
            });
            return result;
        }

        public int GetFilePublisInfoByCode(string code, out IEDoc2FilePublish publish)
        {
            DmsPublishDataEntity found = PublishOf(code);
            publish = found == null ? null : ToFilePublish(found);
            return found == null ? (int)EDocErrorCode.Unsuccessful : (int)EDocErrorCode.Success;
        }

        public int GetFilePublishByCode(string code, out IEDoc2FilePublish publish)
        {
            return GetFilePublisInfoByCode(code, out publish);
        }

        public int GetFolderPublisInfoByCode(string code, out IEDoc2FolderPublish publish)
        {
            DmsPublishDataEntity found = PublishOf(code);
            publish = found == null || found.Publish_DocType != 1 ? null : ToFolderPublish(found);
            return (int)EDocErrorCode.Success;
        }

        private DmsPublishDataEntity PublishOf(string code)
        {
            return string.IsNullOrEmpty(code) ? null : _instance.DataProviderManager.DmsPublishDataProvider.SelectFirstOrDefault(p => p.Publish_Code == code);
        }

        /// <summary>
        /// The signed-in user's latest publication of files holding the file; Unsuccessful when there is none.
        /// </summary>
        public int GetFilePublishInfo(string token, int fileId, out IEDoc2FilePublish publish)
        {
            publish = null;
            int result = OwnPublishes(token, null, true, out List<DmsPublishDataEntity> own);
            if (result == (int)EDocErrorCode.Success)
            {
                List<string> codes = _instance.DataProviderManager.DmsPublishFileDataProvider.Query(p => p.FileId == fileId).Select(p => p.Publish_Code).ToList();
                DmsPublishDataEntity found = own.FirstOrDefault(p => p.Publish_DocType == 2 && codes.Contains(p.Publish_Code));
                publish = found == null ? null : ToFilePublish(found);
                result = found == null ? (int)EDocErrorCode.Unsuccessful : result;
            }
            return result;
        }

        /// <summary>
        /// The signed-in user's latest publication of the folder; Unsuccessful when there is none.
        /// </summary>
        public int GetFolderPublishInfo(string token, int folderId, out IEDoc2FolderPublish publish)
        {
            publish = null;
            int result = OwnPublishes(token, null, true, out List<DmsPublishDataEntity> own);
            if (result == (int)EDocErrorCode.Success)
            {
                DmsPublishDataEntity found = own.FirstOrDefault(p => p.Publish_DocType == 1 && p.FolderId == folderId);
                publish = found == null ? null : ToFolderPublish(found);
                result = found == null ? (int)EDocErrorCode.Unsuccessful : result;
            }
            return result;
        }

        public int ChangeFilePublish(string token, string code, DateTime endTime, string name, string password, int authType, int permission, int downloadMaximum, int downloadTime, int previewTimes, string remark)
        {
            return ChangeOwnPublish(token, code, p =>
            {
                p.Publish_EndTime = endTime; p.Publish_Name = name; p.Publish_Password = password; p.PublishAuthType = authType; p.Publish_Permission = permission;
                p.Publish_DownLoadTime = downloadTime; p.Publish_PreviewTimes = previewTimes; p.Publish_Remark = remark;
            });
        }

        public int ChangeFolderPublish(string token, int folderId, string code, DateTime endTime, string name, string password, int permission, bool isMail, string email, int authType, string changeFromMail, int publishState, int downloadTime, string remark)
        {
            return ChangeOwnPublish(token, code, p =>
            {
                p.Publish_EndTime = endTime; p.Publish_Name = string.IsNullOrEmpty(name) ? p.Publish_Name : name; p.Publish_Password = password; p.Publish_Permission = permission;
                p.PublishAuthType = authType; p.Publish_State = publishState; p.Publish_DownLoadTime = downloadTime; p.Publish_Remark = remark;
            });
        }

        public int CancelFilePublish(string token, string code)
        {
            return ChangeOwnPublish(token, code, null);
        }

        public int CancelFolderPublish(string token, string code)
        {
            return ChangeOwnPublish(token, code, null);
        }

        /// <summary>
        /// Changes the signed-in user's publication of that code, or deletes it with its files when change is null;
        /// Unsuccessful when the user has none of that code.
        /// </summary>
        private int ChangeOwnPublish(string token, string code, Action<DmsPublishDataEntity> change)
        {
            UserInfoOf(token, out int userId, out int result);
            DmsPublishDataEntity publish = PublishOf(code);
            if (result != (int)EDocErrorCode.Success || publish == null || publish.UserId != userId)
            {
                return result != (int)EDocErrorCode.Success ? result : (int)EDocErrorCode.Unsuccessful;
            }
            if (change != null)
            {
                change(publish);
                _instance.DataProviderManager.DmsPublishDataProvider.Update(publish);
                return result;
            }
            DeletePublish(publish);
            return result;
        }

        private void DeletePublish(DmsPublishDataEntity publish)
        {
            foreach (DmsPublishFileDataEntity file in _instance.DataProviderManager.DmsPublishFileDataProvider.Query(p => p.Publish_Code == publish.Publish_Code))
            {
                _instance.DataProviderManager.DmsPublishFileDataProvider.Delete(file);
            }
            _instance.DataProviderManager.DmsPublishDataProvider.Delete(publish);
        }

        /// <summary>
        /// Deletes the publications of folders that ended more than expireDays ago.
        /// </summary>
        public int ClearExpireFublishFolder(string token, int expireDays)
        {
            return ClearExpirePublish(token, 1, expireDays);
        }

        public int ClearExpireFublishFile(string token, int expireDays)
        {
            return ClearExpirePublish(token, 2, expireDays);
        }

        private int ClearExpirePublish(string token, int docType, int expireDays)
        {
            int result = CheckToken(token);
            DateTime before = DateTime.Now.AddDays(-expireDays);
            foreach (DmsPublishDataEntity publish in result == (int)EDocErrorCode.Success ? _instance.DataProviderManager.DmsPublishDataProvider.Query(p => p.Publish_DocType == docType && p.Publish_EndTime < before) : new List<DmsPublishDataEntity>())
            {
                DeletePublish(publish);
            }
            return result;
        }

        /// <summary>
        /// How the page of the folder publication of that code shows it; Unsuccessful when it has no such setting.
        /// </summary>
        public int GetFolderMiniPublishByCode(string token, string code, out IEDoc2FolderMiniPublish miniPublish)
        {
            DmsFolderMiniPublishDataEntity found = _instance.DataProviderManager.DmsFolderMiniPublishDataProvider.SelectFirstOrDefault(p => p.PublishCode == code);
            miniPublish = found == null ? null : new IEDoc2FolderMiniPublish
            {
                PublishCode = found.PublishCode, PublishDefaultOperation = found.PublishDefaultOperation, PublishListMode = found.PublishListMode,
                PublishPageCount = found.PublishPageCount, PublishViewMode = found.PublishViewMode
            };
            return found == null ? (int)EDocErrorCode.Unsuccessful : CheckToken(token);
        }

        public int CreateFolderMiniPublish(string token, string code, int defaultOperation, string listMode, int pageCount, int viewMode)
        {
            return ChangeOwnPublish(token, code, p => SaveMiniPublish(_instance.DataProviderManager.DmsFolderMiniPublishDataProvider.SelectFirstOrDefault(m => m.PublishCode == code) ?? new DmsFolderMiniPublishDataEntity { PublishCode = code }, defaultOperation, listMode, pageCount, viewMode));
        }

        public int ChangeFolderMiniPublish(string token, string code, int defaultOperation, string listMode, int pageCount, int viewMode)
        {
            return CreateFolderMiniPublish(token, code, defaultOperation, listMode, pageCount, viewMode);
        }

        public int CancelFolderMiniPublish(string token, string code)
        {
            return ChangeOwnPublish(token, code, p =>
            {
                foreach (DmsFolderMiniPublishDataEntity mini in _instance.DataProviderManager.DmsFolderMiniPublishDataProvider.Query(m => m.PublishCode == code))
                {
                    _instance.DataProviderManager.DmsFolderMiniPublishDataProvider.Delete(mini);
                }
            });
        }

        private void SaveMiniPublish(DmsFolderMiniPublishDataEntity mini, int defaultOperation, string listMode, int pageCount, int viewMode)
        {
            mini.PublishDefaultOperation = defaultOperation;
            mini.PublishListMode = listMode;
            mini.PublishPageCount = pageCount;
            mini.PublishViewMode = viewMode;
            if (mini.MiniPublishId == 0)
            {
                _instance.DataProviderManager.DmsFolderMiniPublishDataProvider.Insert(mini);
            }
            else
            {
                _instance.DataProviderManager.DmsFolderMiniPublishDataProvider.Update(mini);
            }
        }

        /// <summary>
        /// Counts a download of the file through the publication of that code: 1 when the publication's limit of
        /// downloads per file (Publish_DownLoadTime, -1 for none) is used up or there is no such publication.
        /// </summary>
        public int ChangePublishFileDownloadTime(string token, string code, string type, int fileId)
        {
            List<int> enabled = null;
            ChangePublishFileDownloadTimeBatch(token, code, type, new List<int> { fileId }, ref enabled);
            return enabled.Count == 1 ? (int)EDocErrorCode.Success : (int)EDocErrorCode.Unsuccessful;
        }

        /// <summary>
        /// The files that may still be downloaded through the publication of that code.
        /// </summary>
        public int CheckPublishFileDownloadTimeBatch(string token, string code, string type, List<int> fileIds, ref List<int> enableDownLoadFileIds)
        {
            DmsPublishDataEntity publish = PublishOf(code);
            enableDownLoadFileIds = fileIds.Where(f => publish != null && (publish.Publish_DownLoadTime < 0 || DownloadCountOf(code, f).DownloadCount < publish.Publish_DownLoadTime)).ToList();
            return (int)EDocErrorCode.Success;
        }

        /// <summary>
        /// Counts a download of each file that may still be downloaded; those are the files left in enableDownLoadFileIds.
        /// </summary>
        public int ChangePublishFileDownloadTimeBatch(string token, string code, string type, List<int> fileIds, ref List<int> enableDownLoadFileIds)
        {
            CheckPublishFileDownloadTimeBatch(token, code, type, fileIds, ref enableDownLoadFileIds);
            foreach (DmsPublishFileDataEntity counted in PublishOf(code)?.Publish_DownLoadTime >= 0 ? enableDownLoadFileIds.Select(f => DownloadCountOf(code, f)) : Enumerable.Empty<DmsPublishFileDataEntity>())
            {
                counted.DownloadCount++;
                if (counted.PublishFileId == 0)
                {
                    _instance.DataProviderManager.DmsPublishFileDataProvider.Insert(counted);
                }
                else
                {
                    _instance.DataProviderManager.DmsPublishFileDataProvider.Update(counted);
                }
            }
            return (int)EDocErrorCode.Success;
        }

        private DmsPublishFileDataEntity DownloadCountOf(string code, int fileId)
        {
            return _instance.DataProviderManager.DmsPublishFileDataProvider.SelectFirstOrDefault(p => p.Publish_Code == code && p.FileId == fileId) ?? new DmsPublishFileDataEntity { Publish_Code = code, FileId = fileId };
        }

        /// <summary>
        /// The name of the file, for the message that names the files whose downloads are used up.
        /// </summary>
        public int GetPublishFewFileNames(int fileId, ref string fileNames)
        {
            fileNames = GetFileEntity(fileId)?.FileName ?? string.Empty;
            return (int)EDocErrorCode.Success;
        }

        /// <summary>
        /// The file that the attachment belongs to (0 when it is no file's attachment).
        /// </summary>
        public int GetAttachmentMasterFileId(int fileId, out int masterFileId)
        {
            masterFileId = _instance.DataProviderManager.DmsFileAttachDataProvider.SelectFirstOrDefault(a => a.AttachFileId == fileId)?.FileId ?? 0;
            return (int)EDocErrorCode.Success;
        }
    }
}
