namespace MelvoZa.Dto.Org
{
    /// <summary>
    /// A group as the REST API gives it.
    /// </summary>
    public class GroupInfoWebApiModel : MemberInfoWebApiModel
    {
        public bool IsSystem { get; set; }

        public string ParentId { get; set; }

        public int ParentIdentityId { get; set; }

        public string ParentName { get; set; }

        public string Remark { get; set; }

        public int GroupType { get; set; }
    }
}
