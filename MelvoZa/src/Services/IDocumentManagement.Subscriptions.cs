using System.Collections.Generic;
using MelvoZa.Document;

namespace MelvoZa.Services
{
    public partial interface IDocumentManagement
    {
        int AddFolderSubscription(string token, int userId, int folderId, int subNotifyType, bool subRecursive, out int subId);

        int AddFolderSubscriptionMember(string token, int folderId, int subId, int operatorId, int userId, int operatorType, string operationTypes, bool isRefuse);

        int UpdateFolderSubscriptionMember(string token, int folderId, int subId, int operatorId, int userId, int operatorType, string operationTypes, bool isRefuse);

        int UpdateFolderSubscriptionMember(string token, int subId, int operatorId, int operatorType, string operationTypes, bool isRefuse, IEDoc2FolderSubscriptionMember member);

        int GetFolderSubscription(string token, int folderId, out IEDoc2FolderSubscription subscription);

        int GetFolderSubscription(int userId, int folderId, out IEDoc2FolderSubscription subscription);

        int GetSubscriptionMemberList(int folderId, int userId, out List<IEDoc2FolderSubscriptionMember> members);

        int GetSubscriptionMemberListBySubId(int subId, out List<IEDoc2FolderSubscriptionMember> members);

        int RemoveSubscription(string token, int subId);

        int RemoveSubscriptionMember(string token, int subId);

        int RemoveSubscriptionMemberUpdate(string token, int subId);

        int GetFolderSubscriptionByUserId(string token, int pageNum, int pageSize, int userId, int folderId, out int totalCount, out List<IEDoc2FolderSubscription> subscriptions);

        int GetAllFolderSubscription(string token, int pageNum, int pageSize, out int totalCount, out List<IEDoc2FolderSubscription> subscriptions);

        int GetFolderListBySub(string token, string folderName, out List<EDoc2FolderInfo> folders);

        int GetAllFolderSubscriptionByQuery(string folderIds, string userId, int pageNum, int pageSize, out int totalCount, out List<IEDoc2FolderSubscription> subscriptions);

        int SendSubscriptionMessages(int operatorId, IEDoc2File file, int optType);
    }
}
