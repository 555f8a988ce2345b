using System;

namespace MelvoZa.Security
{
    /// <summary>
    /// A conditional permission of a folder: the members (Member, an XML list of MemberId and MemberType) hold the
    /// permission bits from StartTime to EndTime while the condition holds; Inherit: the folders below take it too.
    /// </summary>
    public class SecQyCondition
    {
        public int ConditionId { get; set; }

        public int FolderId { get; set; }

        public string ConditionName { get; set; }

        public string ConditionContent { get; set; }

        public bool Inherit { get; set; }

        public int InheritConditionId { get; set; }

        public string Member { get; set; }

        public int Permission { get; set; }

        public DateTime StartTime { get; set; }

        public DateTime EndTime { get; set; }

        public int State { get; set; }
    }
}
