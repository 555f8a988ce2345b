using System.Collections.Generic;
using MelvoZa.Dto.Org;

namespace MelvoZa.Services
{
    public partial class OrgnizationManagement
    {
        /// <summary>
        /// The user's main department is the department (or, with includeChildren, one below it).
        /// </summary>
        public bool IsUserInDepartment(int userIdentityId, int departmentIdentityId, bool includeChildren)
        {
            UserInfo user = Org.UserService.GetUserByIdentityId(userIdentityId);
            DepartmentInfo department = Org.DepartmentService.GetDepartmentByIdentityId(departmentIdentityId);
            if (user == null || department == null)
            {
                return false;
            }
            List<string> departmentIds = includeChildren ? Org.DepartmentService.GetDepartmentIdsWithChildren(department.ID) : new List<string> { department.ID };
            return departmentIds.Contains(user.MainDepartmentId);
        }
    }
}
