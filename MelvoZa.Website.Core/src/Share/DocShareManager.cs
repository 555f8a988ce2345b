using System.Collections.Generic;
using System.Linq;
using MelvoZa.Website;

namespace MelvoZa.Share
{
    /// <summary>
    /// A member a share is to be given to: its identity and its member type (1 user, 2 department, 4 position, 8 group).
    /// </summary>
    public class EDoc2SharePermissionScopeType
    {
        public int identityId { get; set; }

        public string type { get; set; }
    }

    /// <summary>
    /// The scope a user may share within: the members of the organisation.
    /// </summary>
    public class DocShareManager
    {
        /// <summary>
        /// Code of a member outside the scope.
        /// </summary>
        public const int OutOfScope = 6002;

        /// <summary>
        /// 0 when each member is a user, department, position or group of the organisation; OutOfScope when one is not.
        /// </summary>
        public int existenceSharedPermissionScope(int identityId, List<EDoc2SharePermissionScopeType> members)
        {
            bool inScope = members.All(m => int.TryParse(m.type, out int memberType)
                && WebsiteUtility.Instance.OrgnizationManagement.GetMemberName(memberType, m.identityId, false) != null);
            return inScope ? 0 : OutOfScope;
        }
    }
}
