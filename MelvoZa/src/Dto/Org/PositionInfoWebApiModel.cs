namespace MelvoZa.Dto.Org
{
    /// <summary>
    /// A position as the REST API gives it.
    /// </summary>
    public class PositionInfoWebApiModel : MemberInfoWebApiModel
    {
        public string PositionCode { get; set; }

        public string PositionName { get; set; }

        public int DeptId { get; set; }

        public bool IsPrincipalPosition { get; set; }

        public int Level { get; set; }

        public string ParentId { get; set; }

        public int ParentIdentityId { get; set; }

        public string ParentName { get; set; }

        public string Remark { get; set; }

        public int SortOrder { get; set; }
    }
}
