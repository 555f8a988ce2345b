using MelvoZa.Common;
using MelvoZa.Core.Services.Organization;
using MelvoZa.Dto.Org;

namespace MelvoZa.Services
{
    public partial class OrgnizationManagement
    {
        public int GetDepartmentByIdentityId(int identityId, out DepartmentInfo department)
        {
            department = DepartmentService.Map(_instance.DataProviderManager.DepartmentDataProvider.SelectByPrimaryKeys(identityId));
            return department == null ? (int)EDocErrorCode.Unsuccessful : (int)EDocErrorCode.Success;
        }

        public int GetPositionByIdentityId(int identityId, out PositionInfo position)
        {
            position = PositionService.Map(_instance.DataProviderManager.PositionDataProvider.SelectByPrimaryKeys(identityId));
            return position == null ? (int)EDocErrorCode.Unsuccessful : (int)EDocErrorCode.Success;
        }

        public int GetUserGroupById(string token, int groupId, out GroupInfo group)
        {
            group = GroupService.Map(_instance.DataProviderManager.GroupDataProvider.SelectByPrimaryKeys(groupId));
            return group == null ? (int)EDocErrorCode.Unsuccessful : (int)EDocErrorCode.Success;
        }
    }
}
