namespace MelvoZa.Dto.Org
{
    /// <summary>
    /// A department as the REST API gives it.
    /// </summary>
    public class DepartmentInfoWebApiModel : MemberInfoWebApiModel
    {
        public string DeptCode { get; set; }

        public string DeptName { get; set; }

        public int DeptLevel { get; set; }

        public int ParentIdentityId { get; set; }

        public string ParentId { get; set; }

        public string ParentName { get; set; }

        public string DeptRemark { get; set; }

        public int DeptSortOrder { get; set; }

        public int PositionId { get; set; }
    }
}
