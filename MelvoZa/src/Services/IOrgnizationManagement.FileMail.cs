using System.Collections.Generic;
using MelvoZa.Dto.Org;

namespace MelvoZa.Services
{
    public partial interface IOrgnizationManagement
    {
        int GetListUserByUserGroupId(string token, List<int> groupIds, out List<UserInfo> users);
    }
}
