namespace MelvoZa.Dto.Org
{
    /// <summary>
    /// A group of users.
    /// </summary>
    public class GroupInfo : OrgBasicInfo
    {
        public virtual GroupType GroupType { get; set; }
    }
}
