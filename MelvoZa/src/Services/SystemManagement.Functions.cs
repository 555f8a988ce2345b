using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using MelvoZa.Core.Services.Organization;
using MelvoZa.Data.DataEntities;
using MelvoZa.Dto.Org;
using MelvoZa.PermCtrl.FuncPerm;
using MelvoZa.PermCtrl.OrgPerm;

namespace MelvoZa.Services
{
    /// <summary>
    /// The functions of the system by their numbers: the functions of the administration whose ids are numbers
    /// (table FunctionModel; the ones added here go in the category "func_code_inbiz_manage"), and the rights of
    /// users and groups on them (table MemberFunctionModel), the members known by their numbers (IdentityId).
    /// </summary>
    public partial class SystemManagement
    {
        private const string NumberedFunctionCategory = "func_code_inbiz_manage";

        private static FunctionService Functions
        {
            get { return (FunctionService)OrgServiceFactory.FunctionService; }
        }

        public int GetFunctionAll(string token, out List<IEDoc2Function> functions)
        {
            functions = _instance.DataProviderManager.FunctionDataProvider.Select().Where(f => int.TryParse(f.ID, out _))
                .Select(f => new EDoc2Function { FuncId = int.Parse(f.ID), FuncName = f.Name, FuncRemark = f.Remark }).OrderBy(f => f.FuncId).Cast<IEDoc2Function>().ToList();
            return 0;
        }

        public int AddFunction(string token, int funcId, string funcName, string funcRemark)
        {
            if (Functions.GetFunctionInfoById(funcId.ToString()) != null)
            {
                return 1;
            }
            Functions.SaveFunction(new FunctionCreateInfo { ID = funcId.ToString(), ParentId = NumberedFunctionCategory, Name = funcName, Remark = funcRemark });
            return 0;
        }

        public int ChangeFunction(string token, int funcId, string funcName, string funcRemark)
        {
            FunctionInfo function = Functions.GetFunctionInfoById(funcId.ToString());
            if (function == null)
            {
                return 1;
            }
            function.Name = funcName;
            function.Remark = funcRemark;
            return Functions.SaveFunction(function) ? 0 : 1;
        }

        public int DeleteFunction(string token, int funcId)
        {
            return Functions.DeleteFunction(null, funcId.ToString()) ? 0 : 1;
        }

        public int GetUserFunctionAll(string token, out List<IEDoc2UserFunction> userFunctions)
        {
            userFunctions = GetMemberFunctions(MemberType.User, m => true).Cast<IEDoc2UserFunction>().ToList();
            return 0;
        }

        public int GetGroupFunctionAll(string token, out List<IEDoc2GroupFunction> groupFunctions)
        {
            groupFunctions = GetMemberFunctions(MemberType.Group, m => true).Cast<IEDoc2GroupFunction>().ToList();
            return 0;
        }

        public int GetUserFunctionByFuncId(string token, int funcId, out List<IEDoc2UserFunction> userFunctions)
        {
            string functionId = funcId.ToString();
            userFunctions = GetMemberFunctions(MemberType.User, m => m.FunctionId == functionId).Cast<IEDoc2UserFunction>().ToList();
            return 0;
        }

        public int GetGroupFuncitonByFuncId(string token, int funcId, out List<IEDoc2GroupFunction> groupFunctions)
        {
            string functionId = funcId.ToString();
            groupFunctions = GetMemberFunctions(MemberType.Group, m => m.FunctionId == functionId).Cast<IEDoc2GroupFunction>().ToList();
            return 0;
        }

        public int GetUserFunctionByUserId(string token, int userId, out List<IEDoc2UserFunction> userFunctions)
        {
            string memberId = MemberKey(MemberType.User, userId);
            userFunctions = GetMemberFunctions(MemberType.User, m => m.MemberId == memberId).Cast<IEDoc2UserFunction>().ToList();
            return 0;
        }

        public int GetGroupFunctionByGroupId(string token, int groupId, out List<IEDoc2GroupFunction> groupFunctions)
        {
            string memberId = MemberKey(MemberType.Group, groupId);
            groupFunctions = GetMemberFunctions(MemberType.Group, m => m.MemberId == memberId).Cast<IEDoc2GroupFunction>().ToList();
            return 0;
        }

        public int IsExistsUserFunction(int funcId, int userId, ref bool exist)
        {
            exist = Functions.GetMemberFunction(MemberKey(MemberType.User, userId), MemberType.User, funcId.ToString()) != null;
            return 0;
        }

        public int IsExistsGroupFunction(int funcId, int groupId, ref bool exist)
        {
            exist = Functions.GetMemberFunction(MemberKey(MemberType.Group, groupId), MemberType.Group, funcId.ToString()) != null;
            return 0;
        }

        public int AddUserFunction(string token, int funcId, int userId, int permData)
        {
            return SetMemberFunction(funcId, MemberType.User, userId, permData);
        }

        public int ChangeUserFunction(string token, int funcId, int userId, int permData)
        {
            return SetMemberFunction(funcId, MemberType.User, userId, permData);
        }

        public int AddGroupFunction(string token, int funcId, int groupId, int permData)
        {
            return SetMemberFunction(funcId, MemberType.Group, groupId, permData);
        }

        public int ChangeGroupFunction(string token, int funcId, int groupId, int permData)
        {
            return SetMemberFunction(funcId, MemberType.Group, groupId, permData);
        }

        public int DeleteUserFunction(string token, int funcId, int userId)
        {
            Functions.DeleteMember(null, funcId.ToString(), MemberKey(MemberType.User, userId), MemberType.User);
            return 0;
        }

        public int DeleteGroupFunction(string token, int funcId, int groupId)
        {
            Functions.DeleteMember(null, funcId.ToString(), MemberKey(MemberType.Group, groupId), MemberType.Group);
            return 0;
        }

        public int DeleteUserFunctionByUserId(string token, int userId)
        {
            Functions.DeleteMember(null, MemberKey(MemberType.User, userId), MemberType.User);
            return 0;
        }

        public int DeleteGroupFunctionByGroupId(string token, int groupId)
        {
            Functions.DeleteMember(null, MemberKey(MemberType.Group, groupId), MemberType.Group);
            return 0;
        }

        public int GetPermRoleList(string token, out List<EDoc2PermRole> roles)
        {
            roles = _instance.DataProviderManager.GroupDataProvider.Select()
                .Select(g => new EDoc2PermRole { RoleId = g.IdentityId, RoleName = g.Name, RoleType = (int)MemberType.Group }).ToList();
            return 0;
        }

        private int SetMemberFunction(int funcId, MemberType memberType, int memberNumber, int permData)
        {
            string memberId = MemberKey(memberType, memberNumber);
            if (memberId == null || Functions.GetFunctionInfoById(funcId.ToString()) == null)
            {
                return 1;
            }
            Functions.SetMemberFunction(funcId.ToString(), new MemberFunctionInfo { MemberId = memberId, MemberType = memberType, PermissionValue = (FunctionPermission)permData });
            return 0;
        }

        /// <summary>
        /// The id of the user or group with the number; null when there is none.
        /// </summary>
        private string MemberKey(MemberType memberType, int memberNumber)
        {
            return memberType == MemberType.User
                ? _instance.DataProviderManager.UserDataProvider.SelectByPrimaryKeys(memberNumber)?.ID
                : _instance.DataProviderManager.GroupDataProvider.SelectByPrimaryKeys(memberNumber)?.ID;
        }

        /// <summary>
        /// The rights of users or groups that the predicate picks, on the numbered functions, with the members'
        /// numbers and names.
        /// </summary>
        private List<EDoc2Function> GetMemberFunctions(MemberType memberType, Expression<Func<MemberFunctionModel, bool>> predicate)
        {
            int type = (int)memberType;
            var providers = _instance.DataProviderManager;
            var result = new List<EDoc2Function>();
            foreach (MemberFunctionModel right in providers.MemberFunctionDataProvider.Query(predicate).Where(m => m.MemberType == type))
            {
                int funcId;
                FunctionModel function = providers.FunctionDataProvider.SelectByPrimaryKeys(right.FunctionId);
                UserModel user = memberType == MemberType.User ? providers.UserDataProvider.SelectFirstOrDefault(u => u.ID == right.MemberId) : null;
                GroupModel group = memberType == MemberType.Group ? providers.GroupDataProvider.SelectFirstOrDefault(g => g.ID == right.MemberId) : null;
                if (function == null || !int.TryParse(function.ID, out funcId) || (user == null && group == null))
                {
                    continue;
                }
                result.Add(new EDoc2Function
                {
                    FuncId = funcId,
                    FuncName = function.Name,
                    UserId = user?.IdentityId ?? 0,
                    UserName = user?.Name,
                    GroupId = group?.IdentityId ?? 0,
                    GroupName = group?.Name,
                    PermData = right.PermissionValue
                });
            }
            return result;
        }
    }
}
