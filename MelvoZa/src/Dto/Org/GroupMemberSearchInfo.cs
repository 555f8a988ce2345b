namespace MelvoZa.Dto.Org
{
    /// <summary>
    /// A search of a group's members of one kind (MemberType number; 0 for all) by name.
    /// </summary>
    public class GroupMemberSearchInfo
    {
        public string GroupId { get; set; }

        public int MemberType { get; set; }

        public string MemberName { get; set; }
    }
}
