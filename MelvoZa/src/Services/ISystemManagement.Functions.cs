using System.Collections.Generic;
using MelvoZa.PermCtrl.FuncPerm;
using MelvoZa.PermCtrl.OrgPerm;

namespace MelvoZa.Services
{
    /// <summary>
    /// The functions of the system by their numbers, and the rights of users and groups (by their numbers) on
    /// them. Each returns 0, or 1 where the function or the member is not found.
    /// </summary>
    public partial interface ISystemManagement
    {
        int GetFunctionAll(string token, out List<IEDoc2Function> functions);

        int AddFunction(string token, int funcId, string funcName, string funcRemark);

        int ChangeFunction(string token, int funcId, string funcName, string funcRemark);

        int DeleteFunction(string token, int funcId);

        int GetUserFunctionAll(string token, out List<IEDoc2UserFunction> userFunctions);

        int GetGroupFunctionAll(string token, out List<IEDoc2GroupFunction> groupFunctions);

        int GetUserFunctionByFuncId(string token, int funcId, out List<IEDoc2UserFunction> userFunctions);

        int GetGroupFuncitonByFuncId(string token, int funcId, out List<IEDoc2GroupFunction> groupFunctions);

        int GetUserFunctionByUserId(string token, int userId, out List<IEDoc2UserFunction> userFunctions);

        int GetGroupFunctionByGroupId(string token, int groupId, out List<IEDoc2GroupFunction> groupFunctions);

        int IsExistsUserFunction(int funcId, int userId, ref bool exist);

        int IsExistsGroupFunction(int funcId, int groupId, ref bool exist);

        int AddUserFunction(string token, int funcId, int userId, int permData);

        int ChangeUserFunction(string token, int funcId, int userId, int permData);

        int AddGroupFunction(string token, int funcId, int groupId, int permData);

        int ChangeGroupFunction(string token, int funcId, int groupId, int permData);

        int DeleteUserFunction(string token, int funcId, int userId);

        int DeleteGroupFunction(string token, int funcId, int groupId);

        int DeleteUserFunctionByUserId(string token, int userId);

        int DeleteGroupFunctionByGroupId(string token, int groupId);

        /// <summary>
        /// The groups, as the roles that rights can be given to.
        /// </summary>
        int GetPermRoleList(string token, out List<EDoc2PermRole> roles);
    }
}
