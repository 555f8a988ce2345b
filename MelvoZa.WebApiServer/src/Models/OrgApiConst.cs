using MelvoZa.Dto.Org;

namespace MelvoZa.WebApiServer.Models
{
    /// <summary>
    /// Constants of the organisation administration.
    /// </summary>
    public static class OrgApiConst
    {
        /// <summary>
        /// The category of the custom navigation.
        /// </summary>
        public const string FUNC_CODE_CUSTOM = MelvoZa.Core.Services.Organization.FunctionService.CustomFunctionCode;

        /// <summary>
        /// The kind of member the administrator who makes a function is given its use as: the user itself.
        /// </summary>
        public const MemberType MemberType_Admin = MemberType.User;

        /// <summary>
        /// The role of the team leaders, who alone see and give the team function.
        /// </summary>
        public const UserRole ROLE_LEADERS = UserRole.Leaders;
    }
}
