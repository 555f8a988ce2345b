using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using MelvoZa.Dto.Org;

namespace MelvoZa.Core.Services.Organization
{
    public partial class UserService
    {
        /// <summary>
        /// The users with the numbers (IdentityIds) given, by number; a number with no user is left out.
        /// </summary>
        public ConcurrentDictionary<int, BasicInfo> GetBasicInfos(List<int> identityIds)
        {
            var infos = new ConcurrentDictionary<int, BasicInfo>();
            foreach (int identityId in identityIds.Distinct())
            {
                UserInfo user = GetUserByIdentityId(identityId);
                if (user != null)
                {
                    infos[identityId] = user;
                }
            }
            return infos;
        }
    }
}
