using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using MelvoZa.Common;
using MelvoZa.Data.DataEntities;
using MelvoZa.Document;
using MelvoZa.Dto.Org;
using MelvoZa.Message;
using MelvoZa.MessageContent;
using MelvoZa.PermCtrl.DocPerm;
using MelvoZa.Share;

namespace MelvoZa.Services
{
    /// <summary>
    /// Shares made and changed by their maker, with a message to each user they are given to; the folders of a share
    /// as its members see them.
    /// </summary>
    public partial class ShareManagement
    {
        /// <summary>
        /// Shares the files and folders of the share with its members from ShareBeginTime to ShareEndTime, as the
        /// signed-in user; each user of the members gets a message with messageContext. Refused (Error_PermDenied) when
        /// the user may not share some of the entries (DocPermission.Share): ids then lists them (comma-separated) and num counts them.
        /// </summary>
        public int AddShare(string token, EDoc2Share share, ref int shareId, string messageContext, ref string ids, ref int num)
        {
            int result = _instance.OrgnizationManagement.GetCurrentUserInfo(token, out UserInfo user);
            if (result != (int)EDocErrorCode.Success)
            {
                return result;
            }
            List<EDoc2ShareDoc> refused = share.EDoc2ShareDocList.Where(d => !CanShare(user.IdentityId, d)).ToList();
            if (refused.Count > 0)
            {
                ids = string.Join(",", refused.Select(d => d.EntryId));
                num = refused.Count;
                return ErrorCode.Error_PermDenied;
            }
            shareId = Convert.ToInt32(_instance.DataProviderManager.DmsShareDataProvider.Insert(new DmsShareDataEntity
            {
                UserId = user.IdentityId, UserName = user.Name, ShareName = share.ShareName, SharePermission = share.SharePermission,
                ShareBeginTime = share.ShareBeginTime, ShareEndTime = share.ShareEndTime, ShareTime = DateTime.Now, ShareSp1 = share.ShareSp1
            }));
            share.ShareId = shareId;
            SaveDocsAndMembers(token, user.IdentityId, share, messageContext);
            return (int)EDocErrorCode.Success;
        }

        /// <summary>
        /// Changes the name, permission, time, files, folders and members of a share the signed-in user made; the users
        /// of its members get a message with messageContext. InvalidArgument for another share.
        /// </summary>
        public int ChangeShare(string token, EDoc2Share share, string messageContext)
        {
            int userId = _instance.EDoc2Managers.SignedInUserManager.GetSignedInUserId(token);
            DmsShareDataEntity entity = _instance.DataProviderManager.DmsShareDataProvider.SelectFirstOrDefault(s => s.ShareId == share.ShareId && s.UserId == userId);
            if (entity == null)
            {
                return (int)EDocErrorCode.InvalidArgument;
            }
            entity.ShareName = share.ShareName;
            entity.SharePermission = share.SharePermission;
            entity.ShareBeginTime = share.ShareBeginTime;
            entity.ShareEndTime = share.ShareEndTime;
            _instance.DataProviderManager.DmsShareDataProvider.Update(entity);
            DeleteDocsAndMembers(share.ShareId);
            SaveDocsAndMembers(token, userId, share, messageContext);
            return (int)EDocErrorCode.Success;
        }

        /// <summary>
        /// One page (pageIndex from 1) of the shares given to the signed-in user, newest first; count counts them all.
        /// </summary>
        public int GetShareToMyList(string token, int pageIndex, int pageSize, out List<EDoc2Share> shares, out int count)
        {
            int result = GetShareToMyList(token, out shares);
            count = shares.Count;
            if (pageSize > 0)
            {
                shares = shares.Skip((Math.Max(pageIndex, 1) - 1) * pageSize).Take(pageSize).ToList();
            }
            return result;
        }

        /// <summary>
        /// One page (pageIndex from 1, folders first) of the children of a folder that lies in a running share given to
        /// the signed-in user, as the share's maker sees them; pageSize becomes the page size taken, itemCount counts
        /// all the children. Error_PermDenied, with no children, when no such share holds the folder.
        /// </summary>
        public int GetFolderChildren(string token, int folderId, int pageIndex, ref int pageSize, out int itemCount, out List<IEDoc2Folder> folderList, out List<IEDoc2File> fileList)
        {
            itemCount = 0;
            folderList = new List<IEDoc2Folder>();
            fileList = new List<IEDoc2File>();
            _instance.DocumentManagement.GetFolderById(folderId, out IEDoc2Folder folder);
            GetShareToMyList(token, out List<EDoc2Share> shares);
            string[] folderIds = folder == null ? new string[0] : folder.FolderPath.Split('\\');
            DateTime now = DateTime.Now;
            EDoc2Share share = shares.FirstOrDefault(s => now >= s.ShareBeginTime && now <= s.ShareEndTime
                && s.EDoc2ShareDocList.Any(d => d.EntryType == (int)EDoc2ShareDocEntryType.EDoc2Folder && folderIds.Contains(d.EntryId.ToString())));
            if (share == null)
            {
                return ErrorCode.Error_PermDenied;
            }
            int size = pageSize, pageCount = 0;
            return ((DocumentManagement)_instance.DocumentManagement).GetPagedChildren(share.UserId, folderId, (int)ChildType.Both, pageIndex, "name", false, size,
                ref pageSize, ref pageCount, ref itemCount, ref folderList, ref fileList);
        }

        private bool CanShare(int userId, EDoc2ShareDoc doc)
        {
            int permission = 0;
            if (doc.EntryType == (int)EDoc2ShareDocEntryType.EDoc2Folder)
            {
                _instance.DocumentManagement.GetFolderUserPermission(userId, doc.EntryId, ref permission);
            }
            else
            {
                _instance.DocumentManagement.GetFileUserPermission(userId, doc.EntryId, ref permission);
            }
            return (permission & (int)DocPermission.Share) != 0;
        }

        /// <summary>
        /// Stores the share's files and folders (with their names) and members, and sends each user of the members the
        /// share's message.
        /// </summary>
        private void SaveDocsAndMembers(string token, int userId, EDoc2Share share, string messageContext)
        {
            var documents = (DocumentManagement)_instance.DocumentManagement;
            var message = new ShareMessage
            {
                ShareId = share.ShareId, ShareName = share.ShareName, SharePermission = share.SharePermission, ShareEndTime = share.ShareEndTime,
                ShareMessageContent = Convert.ToBase64String(Encoding.UTF8.GetBytes(messageContext ?? string.Empty))
            };
            foreach (EDoc2ShareDoc doc in share.EDoc2ShareDocList)
            {
                doc.ShareId = share.ShareId;
                doc.EntryName = documents.EntryName(doc.EntryId, doc.EntryType, out int parentId, out string parentName);
                _instance.DataProviderManager.DmsShareDocDataProvider.Insert(new DmsShareDocDataEntity { ShareId = doc.ShareId, EntryId = doc.EntryId, EntryName = doc.EntryName, EntryType = doc.EntryType });
                message.ShareMessageDocList.Add(new ShareMessageDoc { EntryId = doc.EntryId, EntryName = doc.EntryName, CreateTime = CreateTime(doc) });
            }
            foreach (EDoc2ShareMember member in share.EDoc2ShareMemberList)
            {
                member.ShareId = share.ShareId;
                _instance.DataProviderManager.DmsShareMemberDataProvider.Insert(new DmsShareMemberDataEntity { ShareId = member.ShareId, MemberId = member.MemberId, MemberName = member.MemberName, MemberType = member.MemberType });
            }
            string content = XmlHelper.XmlSerialize(message, Encoding.UTF8);
            EDoc2ShareDoc first = share.EDoc2ShareDocList.FirstOrDefault() ?? new EDoc2ShareDoc();
            string members = string.Join(";", share.EDoc2ShareMemberList.Select(m => m.MemberId + "," + m.MemberType));
            foreach (UserInfo user in documents.MemberUsers(members))
            {
                documents.AddMessageToMessageList(token, user.IdentityId, userId, first.EntryType, (int)EDoc2MessageType.Custom, first.EntryId, first.EntryName, 0, null, 0, null, 0, content);
            }
        }

        private DateTime CreateTime(EDoc2ShareDoc doc)
        {
            if (doc.EntryType == (int)EDoc2ShareDocEntryType.EDoc2Folder)
            {
                _instance.DocumentManagement.GetFolderById(doc.EntryId, out IEDoc2Folder folder);
                return folder == null ? DateTime.MinValue : folder.FolderCreateTime;
            }
            _instance.DocumentManagement.GetFileById(doc.EntryId, out IEDoc2File file);
            return file == null ? DateTime.MinValue : file.FileCreateTime;
        }

        private void DeleteDocsAndMembers(int shareId)
        {
            var data = _instance.DataProviderManager;
            data.DmsShareDocDataProvider.Query(d => d.ShareId == shareId).ToList().ForEach(d => data.DmsShareDocDataProvider.Delete(d));
            data.DmsShareMemberDataProvider.Query(m => m.ShareId == shareId).ToList().ForEach(m => data.DmsShareMemberDataProvider.Delete(m));
        }
    }
}
