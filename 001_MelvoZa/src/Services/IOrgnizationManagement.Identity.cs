using MelvoZa.Dto.Org;

namespace MelvoZa.Services
{
    /// <summary>
    /// Departments, positions and groups by their numbers.
    /// </summary>
    public partial interface IOrgnizationManagement
    {
        int GetDepartmentByIdentityId(int identityId, out DepartmentInfo department);

        int GetPositionByIdentityId(int identityId, out PositionInfo position);

        int GetUserGroupById(string token, int groupId, out GroupInfo group);
    }
}
