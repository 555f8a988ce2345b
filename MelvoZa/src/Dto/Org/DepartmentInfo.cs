namespace MelvoZa.Dto.Org
{
    /// <summary>
    /// A department of the organisation.
    /// </summary>
    public class DepartmentInfo : OrgBasicInfo
    {
        /// <summary>
        /// The parent department's id; empty for the top department.
        /// </summary>
        public virtual string ParentId { get; set; }

        /// <summary>
        /// The id of the department's manager position.
        /// </summary>
        public virtual string ManagerPositionId { get; set; }

        public virtual int ManagerPositionIdentityId { get; set; }

        public virtual int ParentIdentityId { get; set; }

        public virtual string ParentName { get; set; }

        public virtual int Sort { get; set; }
    }
}
