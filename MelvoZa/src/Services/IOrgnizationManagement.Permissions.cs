using MelvoZa.Dto.Org;

namespace MelvoZa.Services
{
    public partial interface IOrgnizationManagement
    {
        int GetCurrentUserIdentityId(string token);

        UserInfo GetSystemUser();
    }
}
