using MelvoZa.Core.Services.Organization;
using MelvoZa.Dto.Org;

namespace MelvoZa.Services
{
    /// <summary>
    /// What the permission reports ask of the organisation: the signed-in user's number and the "system" user.
    /// </summary>
    public partial class OrgnizationManagement
    {
        public int GetCurrentUserIdentityId(string token)
        {
            return OrganizationServiceManager.GetInstance().UserService.GetCurrentUserIdentityId(token);
        }

        public UserInfo GetSystemUser()
        {
            return OrganizationServiceManager.GetInstance().UserService.GetUserById(OrganizationInitializer.SystemUserId);
        }
    }
}
