using System;
using System.ComponentModel.DataAnnotations;
using MelvoZa.Document;

namespace MelvoZa.Data.DataEntities
{
    /// <summary>
    /// A folder subscription (table DmsFolderSubscription).
    /// </summary>
    public class DmsFolderSubscriptionDataEntity : IEDoc2FolderSubscription
    {
        [Key]
        public int SubId { get; set; }

        public int FolderId { get; set; }

        public int UserId { get; set; }

        public int SubNotifyType { get; set; }

        public bool SubRecursive { get; set; }

        public DateTime SubCreateTime { get; set; }

        public DateTime SubModifyTime { get; set; }
    }

    /// <summary>
    /// A member of a folder subscription (table DmsFolderSubscriptionMember).
    /// </summary>
    public class DmsFolderSubscriptionMemberDataEntity : IEDoc2FolderSubscriptionMember
    {
        [Key]
        public int Id { get; set; }

        public int SubscriptionId { get; set; }

        public int FolderId { get; set; }

        public int OperatorId { get; set; }

        public int OperatorType { get; set; }

        public string OperatorName { get; set; }

        public string OperationTypes { get; set; }

        public bool IsRefuse { get; set; }

        public string ModifyOperatorName { get; set; }
    }
}
