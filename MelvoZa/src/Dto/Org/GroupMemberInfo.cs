namespace MelvoZa.Dto.Org
{
    /// <summary>
    /// A member of a group: a user, department, position or (child) group.
    /// </summary>
    public class GroupMemberInfo
    {
        public string GroupId { get; set; }

        public string MemberId { get; set; }

        public MemberType MemberType { get; set; }

        public string MemberName { get; set; }

        /// <summary>
        /// The account, for a user.
        /// </summary>
        public string MemberAccount { get; set; }
    }
}
