using System.Collections.Concurrent;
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
        /// The users of the numbers that exist, by number.
        /// </summary>
        public ConcurrentDictionary<int, BasicInfo> GetBasicInfos(List<int> identityIds)
        {
            return new ConcurrentDictionary<int, BasicInfo>(identityIds.Distinct().Select(GetBasicInfo).Where(u => u != null).ToDictionary(u => u.IdentityId, u => u));
        }

        /// <summary>
        /// The users of the numbers that exist, each once.
        /// </summary>
        public List<UserInfo> GetUsersByIds(List<int> identityIds)
        {
            return identityIds.Distinct().Select(id => GetUserByIdentityId(id, true)).Where(u => u != null).ToList();
        }
    }
}
