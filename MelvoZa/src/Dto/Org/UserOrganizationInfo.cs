using System.Collections.Generic;

namespace MelvoZa.Dto.Org
{
    /// <summary>
    /// Where a user stands in the organisation: its main department, its positions and its groups.
    /// </summary>
    public class UserOrganizationInfo
    {
        public DepartmentInfo Department { get; set; }

        public List<PositionInfo> Positions { get; set; }

        public List<GroupInfo> Groups { get; set; }
    }
}
