using System;

namespace MelvoZa.Document
{
    /// <summary>
    /// A subscription of user UserId to a folder (and its subfolders when SubRecursive): the changes there become
    /// messages (SubNotifyType: 0 the message centre, +1 e-mail, +2 SMS).
    /// </summary>
    public interface IEDoc2FolderSubscription
    {
        int SubId { get; set; }

        int FolderId { get; set; }

        int UserId { get; set; }

        int SubNotifyType { get; set; }

        bool SubRecursive { get; set; }

        DateTime SubCreateTime { get; set; }

        DateTime SubModifyTime { get; set; }
    }

    /// <summary>
    /// A member of a subscription: the user, department, position or group (OperatorType, MemberType) whose
    /// operations (OperationTypes, ";"-separated) are told, or who is refused (IsRefuse).
    /// </summary>
    public interface IEDoc2FolderSubscriptionMember
    {
        int SubscriptionId { get; set; }

        int OperatorId { get; set; }

        int OperatorType { get; set; }

        string OperatorName { get; set; }

        string OperationTypes { get; set; }

        bool IsRefuse { get; set; }

        string ModifyOperatorName { get; set; }
    }
}
