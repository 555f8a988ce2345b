using System.Collections.Generic;
using MelvoZa.Dto.Org;

namespace MelvoZa.Api.Services.Organization
{
    /// <summary>
    /// The functions of the administration and the members' rights on them.
    /// </summary>
    public partial interface IFunctionService
    {
        /// <summary>
        /// Whether the user, one of its groups, positions or departments, or everyone, is authorized on the function.
        /// </summary>
        bool HasPermission(string userId, string functionCode);

        List<FunctionInfo> GetUserFunctions(string userId, string parentFunctionCode);

        List<FunctionInfo> GetTopFunctionInfos();

        List<FunctionInfo> GetChildren(string functionId);

        List<MemberFunctionInfo> GetMemberFunction(string functionId);

        /// <summary>
        /// Replaces the members' rights on the function.
        /// </summary>
        void SetFunctionMembers(string operatorId, string functionId, List<MemberFunctionInfo> members);
    }
}
