using System.Collections.Generic;
using System.Linq;
using MelvoZa.Dto.Org;
using MelvoZa.PermCtrl.DocPerm;

namespace MelvoZa.Website.WebControls
{
    /// <summary>
    /// The users a permission's member stands for, for the permission reports.
    /// </summary>
    public class GetUsersHelper
    {
        /// <summary>
        /// The names of the users the member of the permission stands for (the user; the users of the department,
        /// below it too, of the position or of the group), joined by ','.
        /// </summary>
        public string GetUsersStrListByMEMBER(string token, IDocPermissionEntry member)
        {
            List<UserInfo> users = null;
            switch ((OrgType)member.MemberType)
            {
                case OrgType.User:
                    WebsiteUtility.Instance.OrgnizationManagement.GetUserByIdentityId(member.MemberId, out UserInfo user);
                    users = user == null ? null : new List<UserInfo> { user };
                    break;
                case OrgType.Department:
                    WebsiteUtility.Instance.OrgnizationManagement.GetChildUsersInDepartment(member.MemberId, true, out users);
                    break;
                case OrgType.Position:
                    WebsiteUtility.Instance.OrgnizationManagement.GetChildUsersInPosition(member.MemberId, out users);
                    break;
                case OrgType.Group:
                    WebsiteUtility.Instance.OrgnizationManagement.GetChildUsersInUserGroup(member.MemberId, out users);
                    break;
            }
            return string.Join(",", (users ?? new List<UserInfo>()).Select(u => u.Name));
        }
    }
}
