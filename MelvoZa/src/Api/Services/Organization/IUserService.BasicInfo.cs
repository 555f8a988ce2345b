using System.Collections.Concurrent;
using System.Collections.Generic;
using MelvoZa.Dto.Org;

namespace MelvoZa.Api.Services.Organization
{
    public partial interface IUserService
    {
        ConcurrentDictionary<int, BasicInfo> GetBasicInfos(List<int> identityIds);

        List<UserInfo> GetUsersByIds(List<int> identityIds);
    }
}
