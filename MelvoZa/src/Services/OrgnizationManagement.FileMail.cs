using System.Collections.Generic;
using System.Linq;
using MelvoZa.Dto.Org;

namespace MelvoZa.Services
{
    public partial class OrgnizationManagement
    {
        /// <summary>
        /// The users of the groups, each once.
        /// </summary>
        public int GetListUserByUserGroupId(string token, List<int> groupIds, out List<UserInfo> users)
        {
            var found = new List<UserInfo>();
            foreach (int groupId in groupIds)
            {
                GetChildUsersInUserGroup(groupId, out List<UserInfo> members);
                found.AddRange(members.Where(m => found.All(u => u.IdentityId != m.IdentityId)));
            }
            users = found;
            return 0;
        }
    }
}
