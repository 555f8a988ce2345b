namespace MelvoZa.Dto.Org
{
    /// <summary>
    /// What is changed of a group; made from the group as it is.
    /// </summary>
    public class GroupChangeInfo
    {
        public GroupChangeInfo(GroupInfo group)
        {
            ID = group.ID;
            Code = group.Code;
            Name = group.Name;
            Remark = group.Remark;
        }

        public string ID { get; set; }

        public string Code { get; set; }

        public string Name { get; set; }

        public string Remark { get; set; }
    }
}
