namespace MelvoZa.Dto.Org
{
    /// <summary>
    /// What a new group is made from.
    /// </summary>
    public class GroupCreateInfo
    {
        public string Code { get; set; }

        public string Name { get; set; }

        public string Remark { get; set; }

        public GroupType GroupType { get; set; }

        /// <summary>
        /// The id of the group the new group is a member of; empty for a top group.
        /// </summary>
        public string ParentId { get; set; }
    }
}
