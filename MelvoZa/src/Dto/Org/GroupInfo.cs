namespace MelvoZa.Dto.Org
{
    /// <summary>
    /// A group of users.
    /// </summary>
    public class GroupInfo : OrgBasicInfo
    {
        public virtual GroupType GroupType { get; set; }

        /// <summary>
        /// The id of the group this group is a member of; empty for a top group.
        /// </summary>
        public virtual string ParentId { get; set; }

        /// <summary>
        /// Whether the program made the group (system administrators, Everyone): it can't be changed or deleted.
        /// </summary>
        public virtual bool IsSystem { get; set; }

        public virtual string CreatorName { get; set; }
    }
}
