using System.Collections.Generic;
using MelvoZa.Dto.Org;

namespace MelvoZa.Api.Services.Organization
{
    /// <summary>
    /// Permissions of members on organisation objects.
    /// </summary>
    public interface IPermissionService
    {
        void ClearPermission(string operatorId, PermissionType objectType, string objectId);

        void SetPermission(string operatorId, PermissionType objectType, List<PermissionInfo> permissions);

        /// <summary>
        /// The permissions of the kind given on the department, with the members' names.
        /// </summary>
        List<PermissionInfo> GetDepartmentPermissionInfos(string departmentId, PermissionType objectType);

        /// <summary>
        /// What the user may do on a department or position (PermissionValue bits).
        /// </summary>
        long CalculationalPermission(string userId, string orgId, OrganizationType orgType);
    }
}
