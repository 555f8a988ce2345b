using System;
using System.Collections.Generic;
using System.Linq;
using MelvoZa.Common;
using MelvoZa.Data.DataEntities;
using MelvoZa.Document;
using MelvoZa.Share;

namespace MelvoZa.Services
{
    /// <summary>
    /// Shares of files and folders (tables DmsShare, DmsShareDoc, DmsShareMember).
    /// </summary>
    public partial class ShareManagement : EDoc2ServiceBase, IShareManagement, IBaseManagement
    {
        /// <summary>
        /// The share with its files, folders and members; InvalidArgument and null when there is none.
        /// </summary>
        public int GetShareById(string token, int shareId, out EDoc2Share share)
        {
            share = null;
            DmsShareDataEntity entity = _instance.DataProviderManager.DmsShareDataProvider.SelectByPrimaryKeys(shareId);
            if (entity == null)
            {
                return (int)EDocErrorCode.InvalidArgument;
            }
            share = new EDoc2Share
            {
                ShareId = entity.ShareId, UserId = entity.UserId, UserName = entity.UserName, ShareName = entity.ShareName,
                SharePermission = entity.SharePermission, ShareBeginTime = entity.ShareBeginTime, ShareEndTime = entity.ShareEndTime,
                ShareTime = entity.ShareTime, ShareSp1 = entity.ShareSp1,
                EDoc2ShareDocList = _instance.DataProviderManager.DmsShareDocDataProvider.Query(d => d.ShareId == shareId)
                    .Select(d => new EDoc2ShareDoc { ShareId = d.ShareId, EntryId = d.EntryId, EntryName = d.EntryName, EntryType = d.EntryType }).ToList(),
                EDoc2ShareMemberList = _instance.DataProviderManager.DmsShareMemberDataProvider.Query(m => m.ShareId == shareId)
                    .Select(m => new EDoc2ShareMember { ShareId = m.ShareId, MemberId = m.MemberId, MemberName = m.MemberName, MemberType = m.MemberType }).ToList()
            };
            return (int)EDocErrorCode.Success;
        }

        /// <summary>
        /// Whether the share gives the permission bits on the file now: the share runs at this time, holds all the bits,
        /// and has the file or a folder the file lies in.
        /// </summary>
        public int HashSharePermission(string token, int shareId, int permission, int fileId, out bool result)
        {
            result = false;
            int r = GetShareById(token, shareId, out EDoc2Share share);
            if (share == null)
            {
                return r;
            }
            DateTime now = DateTime.Now;
            if (now < share.ShareBeginTime || now > share.ShareEndTime || (share.SharePermission & permission) != permission)
            {
                return (int)EDocErrorCode.Success;
            }
            _instance.DocumentManagement.GetFileById(fileId, out IEDoc2File file);
            if (file == null)
            {
                return (int)EDocErrorCode.Success;
            }
            string[] folderIds = file.FilePath.Split('\\');
            result = share.EDoc2ShareDocList.Any(d => d.EntryType == 1 ? folderIds.Contains(d.EntryId.ToString()) : d.EntryId == fileId);
            return (int)EDocErrorCode.Success;
        }

        /// <summary>
        /// The shares given to the signed-in user, as a user or through a department, position or group, newest first.
        /// </summary>
        public int GetShareToMyList(string token, out List<EDoc2Share> shares)
        {
            int userId = _instance.EDoc2Managers.SignedInUserManager.GetSignedInUserId(token);
            var documents = (DocumentManagement)_instance.DocumentManagement;
            shares = new List<EDoc2Share>();
            foreach (DmsShareDataEntity entity in _instance.DataProviderManager.DmsShareDataProvider.Select().OrderByDescending(s => s.ShareTime))
            {
                GetShareById(token, entity.ShareId, out EDoc2Share share);
                string members = string.Join(";", share.EDoc2ShareMemberList.Select(m => m.MemberId + "," + m.MemberType));
                if (documents.MemberUsers(members).Any(u => u.IdentityId == userId))
                {
                    shares.Add(share);
                }
            }
            return (int)EDocErrorCode.Success;
        }

        /// <summary>
        /// Cancels the share with its files, folders and members; InvalidArgument when the signed-in user did not make it.
        /// </summary>
        public int DeleteShare(string token, int shareId)
        {
            int userId = _instance.EDoc2Managers.SignedInUserManager.GetSignedInUserId(token);
            var data = _instance.DataProviderManager;
            DmsShareDataEntity share = data.DmsShareDataProvider.SelectFirstOrDefault(s => s.ShareId == shareId && s.UserId == userId);
            if (share == null)
            {
                return (int)EDocErrorCode.InvalidArgument;
            }
            DeleteDocsAndMembers(shareId);
            data.DmsShareDataProvider.Delete(share);
            return (int)EDocErrorCode.Success;
        }
    }
}
