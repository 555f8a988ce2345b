using System.Collections.Generic;
using MelvoZa.Dto.Org;

namespace MelvoZa.Api.Services.Organization
{
    public partial interface IUserService
    {
        int GetCurrentUserIdentityId(string token);

        BasicInfo GetBasicInfo(int identityId);

        Dictionary<int, BasicInfo> GetBasicInfos(List<int> identityIds);
    }
}
