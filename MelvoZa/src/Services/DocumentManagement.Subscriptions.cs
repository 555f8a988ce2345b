using System;
using System.Collections.Generic;
using System.Linq;
using MelvoZa.Common;
using MelvoZa.Data.DataEntities;
using MelvoZa.Document;
using MelvoZa.Dto.Org;
using MelvoZa.Message;

namespace MelvoZa.Services
{
    /// <summary>
    /// Folder subscriptions (tables DmsFolderSubscription, DmsFolderSubscriptionMember): a user subscribes to a folder
    /// with members that say whose operations, of which kinds (OperationTypes, ";"-separated operation numbers, empty
    /// for all), become messages to the user; a refusing member's operations never do.
    /// </summary>
    public partial class DocumentManagement
    {
        /// <summary>
        /// The user's subscription to the folder, made or changed; InvalidArgument for a folder that does not exist.
        /// </summary>
        public int AddFolderSubscription(string token, int userId, int folderId, int subNotifyType, bool subRecursive, out int subId)
        {
            subId = 0;
            if (GetFolderEntity(folderId) == null)
            {
                return (int)EDocErrorCode.InvalidArgument;
            }
            var provider = _instance.DataProviderManager.DmsFolderSubscriptionDataProvider;
            DmsFolderSubscriptionDataEntity subscription = provider.SelectFirstOrDefault(s => s.UserId == userId && s.FolderId == folderId);
            DateTime now = DateTime.Now;
            if (subscription == null)
            {
                subId = (int)provider.Insert(new DmsFolderSubscriptionDataEntity
                {
                    UserId = userId, FolderId = folderId, SubNotifyType = subNotifyType, SubRecursive = subRecursive, SubCreateTime = now, SubModifyTime = now
                });
                return (int)EDocErrorCode.Success;
            }
            subscription.SubNotifyType = subNotifyType;
            subscription.SubRecursive = subRecursive;
            subscription.SubModifyTime = now;
            provider.Update(subscription);
            subId = subscription.SubId;
            return (int)EDocErrorCode.Success;
        }

        public int AddFolderSubscriptionMember(string token, int folderId, int subId, int operatorId, int userId, int operatorType, string operationTypes, bool isRefuse)
        {
            _instance.DataProviderManager.DmsFolderSubscriptionMemberDataProvider.Insert(new DmsFolderSubscriptionMemberDataEntity
            {
                SubscriptionId = subId, FolderId = folderId, OperatorId = operatorId, OperatorType = operatorType,
                OperatorName = _instance.OrgnizationManagement.GetMemberName(operatorType, operatorId, false), OperationTypes = operationTypes,
                IsRefuse = isRefuse, ModifyOperatorName = SignedInUserName(token)
            });
            return (int)EDocErrorCode.Success;
        }

        /// <summary>
        /// Changes the subscription's member of that type and id, or adds it.
        /// </summary>
        public int UpdateFolderSubscriptionMember(string token, int folderId, int subId, int operatorId, int userId, int operatorType, string operationTypes, bool isRefuse)
        {
            DmsFolderSubscriptionMemberDataEntity member = _instance.DataProviderManager.DmsFolderSubscriptionMemberDataProvider
                .SelectFirstOrDefault(m => m.SubscriptionId == subId && m.OperatorId == operatorId && m.OperatorType == operatorType);
            if (member == null)
            {
                return AddFolderSubscriptionMember(token, folderId, subId, operatorId, userId, operatorType, operationTypes, isRefuse);
            }
            return UpdateFolderSubscriptionMember(token, subId, operatorId, operatorType, operationTypes, isRefuse, member);
        }

        /// <summary>
        /// Makes the member the one given (its operator, operations and refusal).
        /// </summary>
        public int UpdateFolderSubscriptionMember(string token, int subId, int operatorId, int operatorType, string operationTypes, bool isRefuse, IEDoc2FolderSubscriptionMember member)
        {
            var entity = (DmsFolderSubscriptionMemberDataEntity)member;
            entity.SubscriptionId = subId;
            entity.OperatorId = operatorId;
            entity.OperatorType = operatorType;
            entity.OperatorName = _instance.OrgnizationManagement.GetMemberName(operatorType, operatorId, false);
            entity.OperationTypes = operationTypes;
            entity.IsRefuse = isRefuse;
            entity.ModifyOperatorName = SignedInUserName(token);
            _instance.DataProviderManager.DmsFolderSubscriptionMemberDataProvider.Update(entity);
            return (int)EDocErrorCode.Success;
        }

        private string SignedInUserName(string token)
        {
            return _instance.DataProviderManager.UserDataProvider.SelectByPrimaryKeys(_instance.EDoc2Managers.SignedInUserManager.GetSignedInUserId(token))?.Name ?? string.Empty;
        }

        public int GetFolderSubscription(string token, int folderId, out IEDoc2FolderSubscription subscription)
        {
            return GetFolderSubscription(_instance.EDoc2Managers.SignedInUserManager.GetSignedInUserId(token), folderId, out subscription);
        }

        /// <summary>
        /// The user's subscription to the folder; null when there is none.
        /// </summary>
        public int GetFolderSubscription(int userId, int folderId, out IEDoc2FolderSubscription subscription)
        {
            subscription = _instance.DataProviderManager.DmsFolderSubscriptionDataProvider.SelectFirstOrDefault(s => s.UserId == userId && s.FolderId == folderId);
            return (int)EDocErrorCode.Success;
        }

        /// <summary>
        /// The members of the user's subscription to the folder (none without one).
        /// </summary>
        public int GetSubscriptionMemberList(int folderId, int userId, out List<IEDoc2FolderSubscriptionMember> members)
        {
            GetFolderSubscription(userId, folderId, out IEDoc2FolderSubscription subscription);
            members = new List<IEDoc2FolderSubscriptionMember>();
            return subscription == null ? (int)EDocErrorCode.Success : GetSubscriptionMemberListBySubId(subscription.SubId, out members);
        }

        public int GetSubscriptionMemberListBySubId(int subId, out List<IEDoc2FolderSubscriptionMember> members)
        {
            members = _instance.DataProviderManager.DmsFolderSubscriptionMemberDataProvider.Query(m => m.SubscriptionId == subId).Cast<IEDoc2FolderSubscriptionMember>().ToList();
            return (int)EDocErrorCode.Success;
        }

        public int RemoveSubscription(string token, int subId)
        {
            RemoveSubscriptionMember(token, subId);
            return _instance.DataProviderManager.DmsFolderSubscriptionDataProvider.DeleteByPrimaryKeys(subId) == 1 ? (int)EDocErrorCode.Success : (int)EDocErrorCode.InvalidArgument;
        }

        /// <summary>
        /// Removes the members of the subscription.
        /// </summary>
        public int RemoveSubscriptionMember(string token, int subId)
        {
            var provider = _instance.DataProviderManager.DmsFolderSubscriptionMemberDataProvider;
            foreach (var member in provider.Query(m => m.SubscriptionId == subId))
            {
                provider.Delete(member);
            }
            return (int)EDocErrorCode.Success;
        }

        public int RemoveSubscriptionMemberUpdate(string token, int subId)
        {
            return RemoveSubscriptionMember(token, subId);
        }

        /// <summary>
        /// A page (pageNum from 1) of the user's subscriptions, to the folder only when folderId is above 0.
        /// </summary>
        public int GetFolderSubscriptionByUserId(string token, int pageNum, int pageSize, int userId, int folderId, out int totalCount, out List<IEDoc2FolderSubscription> subscriptions)
        {
            return SubscriptionPage(s => s.UserId == userId && (folderId <= 0 || s.FolderId == folderId), pageNum, pageSize, out totalCount, out subscriptions);
        }

        public int GetAllFolderSubscription(string token, int pageNum, int pageSize, out int totalCount, out List<IEDoc2FolderSubscription> subscriptions)
        {
            return SubscriptionPage(s => true, pageNum, pageSize, out totalCount, out subscriptions);
        }

        /// <summary>
        /// The subscribed folders whose names hold folderName.
        /// </summary>
        public int GetFolderListBySub(string token, string folderName, out List<EDoc2FolderInfo> folders)
        {
            folders = new List<EDoc2FolderInfo>();
            foreach (int folderId in _instance.DataProviderManager.DmsFolderSubscriptionDataProvider.Select().Select(s => s.FolderId).Distinct())
            {
                if (GetFolderById(token, folderId, out EDoc2FolderInfo folder) == (int)EDocErrorCode.Success && folder != null && folder.Name.Contains(folderName ?? string.Empty))
                {
                    folders.Add(folder);
                }
            }
            return (int)EDocErrorCode.Success;
        }

        /// <summary>
        /// A page of the subscriptions to the folders of the comma-separated ids, of the user userId when it is a number.
        /// </summary>
        public int GetAllFolderSubscriptionByQuery(string folderIds, string userId, int pageNum, int pageSize, out int totalCount, out List<IEDoc2FolderSubscription> subscriptions)
        {
            List<int> ids = (folderIds ?? string.Empty).Split(',', StringSplitOptions.RemoveEmptyEntries).Select(int.Parse).ToList();
            bool anyUser = !int.TryParse(userId, out int user);
            return SubscriptionPage(s => ids.Contains(s.FolderId) && (anyUser || s.UserId == user), pageNum, pageSize, out totalCount, out subscriptions);
        }

        private int SubscriptionPage(Func<DmsFolderSubscriptionDataEntity, bool> predicate, int pageNum, int pageSize, out int totalCount, out List<IEDoc2FolderSubscription> subscriptions)
        {
            List<DmsFolderSubscriptionDataEntity> all = _instance.DataProviderManager.DmsFolderSubscriptionDataProvider.Select().Where(predicate).OrderByDescending(s => s.SubModifyTime).ToList();
            totalCount = all.Count;
            subscriptions = all.Skip((Math.Max(pageNum, 1) - 1) * pageSize).Take(pageSize).Cast<IEDoc2FolderSubscription>().ToList();
            return (int)EDocErrorCode.Success;
        }

        /// <summary>
        /// Tells the subscribers of the file's folder (and of the folders above it that subscribe recursively) of
        /// operation optType that user operatorId did on the file: each whose members take that operator's such
        /// operations gets a subscription message. Answers the number of messages.
        /// </summary>
        public int SendSubscriptionMessages(int operatorId, IEDoc2File file, int optType)
        {
            List<int> folderIds = file.FilePath.Split('\\', StringSplitOptions.RemoveEmptyEntries).Select(int.Parse).ToList();
            UserModel user = _instance.DataProviderManager.UserDataProvider.SelectByPrimaryKeys(operatorId);
            List<int> groups = user == null ? new List<int>() : _instance.DataProviderManager.GroupMemberDataProvider.Query(m => m.UserId == user.ID).Select(m => m.GroupId)
                .SelectMany(id => _instance.DataProviderManager.GroupDataProvider.Query(g => g.ID == id).Select(g => g.IdentityId)).ToList();
            groups.AddRange(_instance.DataProviderManager.GroupDataProvider.Query(g => g.Code == "Everyone").Select(g => g.IdentityId));
            int sent = 0;
            foreach (var subscription in _instance.DataProviderManager.DmsFolderSubscriptionDataProvider.Query(s => folderIds.Contains(s.FolderId)))
            {
                if (subscription.FolderId != file.ParentFolderId && !subscription.SubRecursive)
                {
                    continue;
                }
                var members = _instance.DataProviderManager.DmsFolderSubscriptionMemberDataProvider.Query(m => m.SubscriptionId == subscription.SubId)
                    .Where(m => (m.OperatorType == (int)MemberType.User && m.OperatorId == operatorId) || (m.OperatorType == (int)MemberType.Group && groups.Contains(m.OperatorId))).ToList();
                if (members.Count == 0 || members.Any(m => m.IsRefuse)
                    || !members.Any(m => string.IsNullOrEmpty(m.OperationTypes) || m.OperationTypes.Split(';', ',').Contains(optType.ToString())))
                {
                    continue;
                }
                GetFolderById(subscription.FolderId, out IEDoc2Folder folder);
                AddMessageToMessageList(null, subscription.UserId, operatorId, optType, (int)EDoc2MessageType.Subscription, file.FileId, file.FileName,
                    0, string.Empty, file.ParentFolderId, folder?.FolderName, subscription.SubNotifyType, string.Empty);
                sent++;
            }
            return sent;
        }
    }
}
