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
    }
}
