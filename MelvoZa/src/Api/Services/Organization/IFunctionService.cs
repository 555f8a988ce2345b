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
        /// Whether the user, one of its groups (every user is in the Everyone group), positions or departments, or everyone,
        /// is authorized on the function.
        /// </summary>
        bool HasPermission(string userId, string functionCode);

        List<FunctionInfo> GetUserFunctions(string userId, string parentFunctionCode);

        /// <summary>
        /// The categories (functions without a parent), the custom navigation left out.
        /// </summary>
        List<FunctionInfo> GetTopFunctionInfos();

        /// <summary>
        /// The categories that hold functions.
        /// </summary>
        List<FunctionInfo> GetTopMenuList();

        /// <summary>
        /// The categories with the custom navigation.
        /// </summary>
        List<FunctionInfo> GetTopFunctionInfosIncludeCustom();

        /// <summary>
        /// The custom navigation items.
        /// </summary>
        List<FunctionInfo> GetNagationInfo();

        List<FunctionInfo> GetChildren(string functionId);

        List<FunctionInfo> GetAllFunction();

        FunctionInfo GetFunctionInfoById(string functionId);

        /// <summary>
        /// Adds the function, or changes it when its ID exists.
        /// </summary>
        bool SaveFunction(FunctionCreateInfo info);

        /// <summary>
        /// Deletes an item of the custom navigation and the rights on it; false when there is no such item.
        /// </summary>
        bool DeleteCustomNavigation(string operatorId, string functionId);

        List<MemberFunctionInfo> GetMemberFunction(string functionId);

        /// <summary>
        /// The member's own right on the function, null when it has none.
        /// </summary>
        MemberFunctionInfo GetMemberFunction(string memberId, MemberType memberType, string functionId);

        /// <summary>
        /// The members that hold a right, or a place, on any function, each once.
        /// </summary>
        List<MemberFunctionInfo> GetFunctionMembers();

        /// <summary>
        /// Replaces the members' rights on the function.
        /// </summary>
        void SetFunctionMembers(string operatorId, string functionId, List<MemberFunctionInfo> members);

        /// <summary>
        /// Gives the members a place on every function they have none on, with the right each brings.
        /// </summary>
        void AddRoleFunction(string operatorId, List<MemberFunctionInfo> members);

        /// <summary>
        /// Takes the member off the function.
        /// </summary>
        void DeleteMember(string operatorId, string functionId, string memberId, MemberType memberType);
    }
}
