namespace MelvoZa.Dto.Org
{
    /// <summary>
    /// A position of the organisation.
    /// </summary>
    public class PositionInfo : OrgBasicInfo
    {
        /// <summary>
        /// The parent position's id; empty for the top position.
        /// </summary>
        public virtual string ParentId { get; set; }

        public virtual string DepartmentId { get; set; }

        public virtual int DepartmentIdentityId { get; set; }

        public virtual string DepartmentName { get; set; }

        public virtual int ParentIdentityId { get; set; }

        public virtual string ParentName { get; set; }

        public virtual int LevelId { get; set; }

        public virtual int Sort { get; set; }

        /// <summary>
        /// PrincipalPosition for a department's manager position, else Position.
        /// </summary>
        public virtual OrganizationType PositionType { get; set; }

        public virtual System.DateTime? EnableTime { get; set; }

        public virtual System.DateTime? ExpirationTime { get; set; }
    }
}
