using System.Collections.Generic;

namespace MelvoZa.Dto.Org
{
    /// <summary>
    /// A node of the organisation tree (department or position) with its children.
    /// </summary>
    public class OrganizationInfo
    {
        public string ID { get; set; }

        public string Name { get; set; }

        public string ParentId { get; set; }

        /// <summary>
        /// A department's manager position.
        /// </summary>
        public string ManagerPositionId { get; set; }

        public OrganizationType OrganizationType { get; set; }

        /// <summary>
        /// What the user who asks may do on the node (PermissionValue bits), filled by FiltrateAndFillByPermission.
        /// </summary>
        public long PermissionValue { get; set; }

        public bool HaveChildren { get; set; }

        public List<OrganizationInfo> Children { get; set; }
    }
}
