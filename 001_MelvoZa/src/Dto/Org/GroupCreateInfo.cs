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
    }
}
