using MelvoZa.Dto.Org;
using MelvoZa.Dto.Org.Exceptions;

namespace MelvoZa.Core.Services.Organization
{
    public partial class OrganizationService
    {
        /// <summary>
        /// The number of rights given to the user itself: on functions (a permission value other than 0) and on
        /// organisation objects. Throws AccountNotFoundException for an unknown user.
        /// </summary>
        public int GetPermissionCountByUserIdentity(int userId)
        {
            UserInfo user = OrgServiceMgr.UserService.GetUserByIdentityId(userId) ?? throw new AccountNotFoundException();
            var providers = OrgServiceMgr.DataProviderManager;
            return providers.MemberFunctionDataProvider.QueryCount(m => m.MemberId == user.ID && m.MemberType == (int)MemberType.User && m.PermissionValue != 0)
                + providers.OrgPermissionDataProvider.QueryCount(p => p.MemberId == user.ID && p.MemberType == (int)MemberType.User);
        }
    }
}
