using System.Collections.Generic;
using System.Linq;
using MelvoZa.Dto.Org;
using MelvoZa.Dto.Org.Exceptions;

namespace MelvoZa.Core.Services.Organization
{
    public partial class PermissionService
    {
        /// <summary>
        /// What the user may do on a department or position (PermissionValue bits): all for the system administrator;
        /// else the administrator rights set on its department and the departments above it (table OrgPermissionModel)
        /// for the user itself or a position it holds.
        /// </summary>
        public long CalculationalPermission(string userId, string orgId, OrganizationType orgType)
        {
            UserInfo user = OrgServiceMgr.UserService.GetUserById(userId) ?? throw new AccountNotFoundException();
            if (user.Role == UserRole.SystemAdministrator)
            {
                return (long)PermissionValue.ModifyAuth;
            }
            string departmentId = orgId;
            if (orgType != OrganizationType.Department)
            {
                PositionInfo position = OrgServiceMgr.PositionService.GetPositionById(orgId);
                departmentId = position?.DepartmentId;
            }
            var members = new List<string> { user.ID };
            members.AddRange(((UserService)OrgServiceMgr.UserService).GetPositionIds(user));
            var departmentIds = new List<string>();
            for (DepartmentInfo department = OrgServiceMgr.DepartmentService.GetDepartmentById(departmentId);
                department != null && !departmentIds.Contains(department.ID);
                department = string.IsNullOrEmpty(department.ParentId) ? null : OrgServiceMgr.DepartmentService.GetDepartmentById(department.ParentId))
            {
                departmentIds.Add(department.ID);
            }
            long value = 0;
            foreach (var permission in OrgServiceMgr.DataProviderManager.OrgPermissionDataProvider.Query(p => departmentIds.Contains(p.ObjectId) && members.Contains(p.MemberId)))
            {
                value |= permission.Value;
            }
            return value;
        }
    }
}
