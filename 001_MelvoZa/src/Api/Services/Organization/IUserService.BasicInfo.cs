using System.Collections.Generic;
using MelvoZa.Dto.Org;

namespace MelvoZa.Api.Services.Organization
{
    public partial interface IUserService
    {
        Dictionary<int, BasicInfo> GetBasicInfos(List<int> identityIds);
    }
}
