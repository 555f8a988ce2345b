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
            return WebsiteUtility.Instance.EDoc2Managers.ReportManagement.UserNamesOfMember(member.MemberType, member.MemberId);
        }
    }
}
