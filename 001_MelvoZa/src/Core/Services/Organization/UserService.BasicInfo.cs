using System.Collections.Generic;
using System.Linq;
using MelvoZa.Dto.Org;

namespace MelvoZa.Core.Services.Organization
{
    /// <summary>
    /// Users by number (IdentityId).
    /// </summary>
    public partial class UserService
    {
        /// <summary>
        /// The number of the token's user; 0 when the token belongs to nobody.
        /// </summary>
        public int GetCurrentUserIdentityId(string token)
        {
            UserInfo user = OrgServiceMgr.AuthenticationService.GetAuthenticatedUser(token);
            return user == null ? 0 : user.IdentityId;
        }

        public BasicInfo GetBasicInfo(int identityId)
        {
            return GetUserByIdentityId(identityId);
        }

        /// <summary>
        /// The users of the numbers that exist, by number.
        /// </summary>
        public Dictionary<int, BasicInfo> GetBasicInfos(List<int> identityIds)
        {
            return identityIds.Distinct().Select(GetBasicInfo).Where(u => u != null).ToDictionary(u => u.IdentityId, u => u);
        }
    }
}
