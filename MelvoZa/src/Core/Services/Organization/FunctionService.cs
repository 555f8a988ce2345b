using System;
using System.Collections.Generic;
using System.Linq;
using MelvoZa.Api.Services.Organization;
using MelvoZa.Data.DataEntities;
using MelvoZa.Dto.Org;
using MelvoZa.Services;

namespace MelvoZa.Core.Services.Organization
{
    /// <summary>
    /// The functions of the administration (table FunctionModel: categories have no parent, the custom navigation
    /// is the category "func_code_custom") and the members' rights on them (table MemberFunctionModel).
    /// </summary>
    public partial class FunctionService : EDoc2ServiceBase, IFunctionService, IBaseService
    {
        /// <summary>
        /// The category of the custom navigation.
        /// </summary>
        public const string CustomFunctionCode = "func_code_custom";

        /// <summary>
        /// The functions the code names, made at the first start: id, parent, name, page.
        /// </summary>
        private static readonly string[][] initialFunctions =
        {
            new[] { "func_code_organization", null, "Organization", null },
            new[] { "3001", "func_code_organization", "Departments and users", "~/Admin/Org/Index" },
            new[] { "3002", "func_code_organization", "Import users", "~/Admin/Org/Import" },
            new[] { "3003", "func_code_organization", "Password strategy", "~/Admin/Setup/Index" },
            new[] { "3004", "func_code_organization", "Login strategy", "~/Admin/Setup/LoginStrategy" },
            new[] { "3006", "func_code_organization", "Operation log", null },
            new[] { "3007", "func_code_organization", "Sign-in log", null },
            new[] { "3008", "func_code_organization", "Function permissions", "~/Admin/Function/Index" },
            new[] { "3009", "func_code_organization", "Closed users", "~/Admin/User/LogoffedUsers" },
            new[] { "3010", "func_code_organization", "Online users", null },
            new[] { "3012", "func_code_organization", "Delete logs", "~/Admin/Log/Delete" },
            new[] { "3013", "func_code_organization", "Groups", "~/Admin/Group/Index" },
            new[] { "3015", "func_code_organization", "Team", null },
            new[] { "func_code_inbiz_manage", null, "Business management", null },
            new[] { CustomFunctionCode, null, "Custom navigation", null },
        };

        private OrganizationServiceManager OrgServiceMgr;

        public FunctionService(OrganizationServiceManager orgServiceMgr)
        {
            OrgServiceMgr = orgServiceMgr;
            Initialize(orgServiceMgr.Instance);
        }

        /// <summary>
        /// Makes each function the code names that is missing.
        /// </summary>
        internal void InitializeFunctions()
        {
            for (int i = 0; i < initialFunctions.Length; i++)
            {
                string[] function = initialFunctions[i];
                if (GetFunctionInfoById(function[0]) == null)
                {
                    SaveFunction(new FunctionCreateInfo { ID = function[0], ParentId = function[1], Name = function[2], Url = function[3] });
                }
            }
        }

        public bool HasPermission(string userId, string functionCode)
        {
            UserInfo user = OrgServiceMgr.UserService.GetUserById(userId);
            if (user == null)
            {
                return false;
            }
            var memberIds = new List<string> { user.ID };
            memberIds.AddRange(OrgServiceMgr.UserService.GetGroupList(user.ID).Select(g => g.ID));
            memberIds.AddRange(OrgServiceMgr.DataProviderManager.GroupDataProvider.Query(g => g.Code == "Everyone").Select(g => g.ID));
            memberIds.AddRange(((UserService)OrgServiceMgr.UserService).GetPositionIds(user));
            if (!string.IsNullOrEmpty(user.MainDepartmentId))
            {
                memberIds.Add(user.MainDepartmentId);
            }
            int none = (int)FunctionPermission.None;
            int everyone = (int)MemberType.Everyone;
            return OrgServiceMgr.DataProviderManager.MemberFunctionDataProvider.QueryCount(m => m.FunctionId == functionCode && m.PermissionValue != none && (m.MemberType == everyone || memberIds.Contains(m.MemberId))) > 0;
        }

        public List<FunctionInfo> GetUserFunctions(string userId, string parentFunctionCode)
        {
            return GetChildren(parentFunctionCode).Where(f => HasPermission(userId, f.ID)).ToList();
        }

        public List<FunctionInfo> GetTopFunctionInfos()
        {
            return GetTopFunctionInfosIncludeCustom().Where(f => f.ID != CustomFunctionCode).ToList();
        }

        public List<FunctionInfo> GetTopMenuList()
        {
            return GetTopFunctionInfos().Where(f => OrgServiceMgr.DataProviderManager.FunctionDataProvider.QueryCount(c => c.ParentId == f.ID) > 0).ToList();
        }

        public List<FunctionInfo> GetTopFunctionInfosIncludeCustom()
        {
            return Query(f => f.ParentId == null || f.ParentId == "");
        }

        public List<FunctionInfo> GetNagationInfo()
        {
            return GetChildren(CustomFunctionCode);
        }

        public List<FunctionInfo> GetChildren(string functionId)
        {
            return Query(f => f.ParentId == functionId);
        }

        public List<FunctionInfo> GetAllFunction()
        {
            return Query(f => f.ParentId != null && f.ParentId != "");
        }

        public FunctionInfo GetFunctionInfoById(string functionId)
        {
            FunctionModel model = OrgServiceMgr.DataProviderManager.FunctionDataProvider.SelectByPrimaryKeys(functionId);
            return model == null ? null : Map(model);
        }

        public bool SaveFunction(FunctionCreateInfo info)
        {
            var provider = OrgServiceMgr.DataProviderManager.FunctionDataProvider;
            FunctionModel model = provider.SelectByPrimaryKeys(info.ID);
            bool exists = model != null;
            if (!exists)
            {
                model = new FunctionModel { ID = info.ID, Sort = provider.QueryCount(f => f.ParentId == info.ParentId) + 1 };
            }
            model.Name = info.Name;
            model.ParentId = info.ParentId;
            model.Url = info.Url;
            model.IconClass = info.IconClass;
            model.Target = info.Target;
            model.Command = info.Command;
            model.Remark = info.Remark;
            model.func_name_cn = info.func_name_cn;
            model.func_name_tw = info.func_name_tw;
            model.func_name_ja = info.func_name_ja;
            model.func_name_en = info.func_name_en;
            if (exists)
            {
                return provider.Update(model) > 0;
            }
            provider.Insert(model);
            return true;
        }

        public bool DeleteCustomNavigation(string operatorId, string functionId)
        {
            return GetFunctionInfoById(functionId)?.ParentId == CustomFunctionCode && DeleteFunction(operatorId, functionId);
        }

        /// <summary>
        /// Deletes the function and the rights on it; false when there is no such function.
        /// </summary>
        internal bool DeleteFunction(string operatorId, string functionId)
        {
            var provider = OrgServiceMgr.DataProviderManager.FunctionDataProvider;
            FunctionModel model = provider.SelectByPrimaryKeys(functionId);
            if (model == null)
            {
                return false;
            }
            SetFunctionMembers(operatorId, functionId, new List<MemberFunctionInfo>());
            return provider.Delete(model) > 0;
        }

        public List<MemberFunctionInfo> GetMemberFunction(string functionId)
        {
            return OrgServiceMgr.DataProviderManager.MemberFunctionDataProvider.Query(m => m.FunctionId == functionId).Select(Map).ToList();
        }

        public MemberFunctionInfo GetMemberFunction(string memberId, MemberType memberType, string functionId)
        {
            int type = (int)memberType;
            MemberFunctionModel model = OrgServiceMgr.DataProviderManager.MemberFunctionDataProvider.SelectFirstOrDefault(m => m.FunctionId == functionId && m.MemberId == memberId && m.MemberType == type);
            return model == null ? null : Map(model);
        }

        public List<MemberFunctionInfo> GetFunctionMembers()
        {
            return OrgServiceMgr.DataProviderManager.MemberFunctionDataProvider.Select().GroupBy(m => new { m.MemberId, m.MemberType }).Select(g => Map(g.First())).ToList();
        }

        public void SetFunctionMembers(string operatorId, string functionId, List<MemberFunctionInfo> members)
        {
            foreach (MemberFunctionModel model in OrgServiceMgr.DataProviderManager.MemberFunctionDataProvider.Query(m => m.FunctionId == functionId))
            {
                OrgServiceMgr.DataProviderManager.MemberFunctionDataProvider.Delete(model);
            }
            foreach (MemberFunctionInfo member in members)
            {
                Insert(functionId, member);
            }
        }

        public void AddRoleFunction(string operatorId, List<MemberFunctionInfo> members)
        {
            foreach (FunctionInfo function in GetAllFunction())
            {
                foreach (MemberFunctionInfo member in members.Where(m => GetMemberFunction(m.MemberId, m.MemberType, function.ID) == null))
                {
                    Insert(function.ID, member);
                }
            }
        }

        public void DeleteMember(string operatorId, string functionId, string memberId, MemberType memberType)
        {
            int type = (int)memberType;
            Delete(m => m.FunctionId == functionId && m.MemberId == memberId && m.MemberType == type);
        }

        /// <summary>
        /// Gives the member the right on the function, in place of the one it had.
        /// </summary>
        internal void SetMemberFunction(string functionId, MemberFunctionInfo member)
        {
            DeleteMember(null, functionId, member.MemberId, member.MemberType);
            Insert(functionId, member);
        }

        /// <summary>
        /// The name of a user, department, position or group, "Everyone" for everyone; null for an unknown member.
        /// </summary>
        internal string GetMemberName(string memberId, MemberType memberType)
        {
            var providers = OrgServiceMgr.DataProviderManager;
            switch (memberType)
            {
                case MemberType.User:
                    return providers.UserDataProvider.SelectFirstOrDefault(u => u.ID == memberId)?.Name;
                case MemberType.Department:
                    return providers.DepartmentDataProvider.SelectFirstOrDefault(d => d.ID == memberId)?.Name;
                case MemberType.Position:
                    return providers.PositionDataProvider.SelectFirstOrDefault(p => p.ID == memberId)?.Name;
                case MemberType.Group:
                    return providers.GroupDataProvider.SelectFirstOrDefault(g => g.ID == memberId)?.Name;
                case MemberType.Everyone:
                    return "Everyone";
                default:
                    return null;
            }
        }

        private void Insert(string functionId, MemberFunctionInfo member)
        {
            OrgServiceMgr.DataProviderManager.MemberFunctionDataProvider.Insert(new MemberFunctionModel
            {
                FunctionId = functionId,
                MemberId = member.MemberId,
                MemberType = (int)member.MemberType,
                PermissionValue = (int)member.PermissionValue
            });
        }

        private void Delete(System.Linq.Expressions.Expression<Func<MemberFunctionModel, bool>> predicate)
        {
            foreach (MemberFunctionModel model in OrgServiceMgr.DataProviderManager.MemberFunctionDataProvider.Query(predicate))
            {
                OrgServiceMgr.DataProviderManager.MemberFunctionDataProvider.Delete(model);
            }
        }

        private List<FunctionInfo> Query(System.Linq.Expressions.Expression<Func<FunctionModel, bool>> predicate)
        {
            return OrgServiceMgr.DataProviderManager.FunctionDataProvider.Query(predicate).OrderBy(f => f.Sort).Select(Map).ToList();
        }

        private MemberFunctionInfo Map(MemberFunctionModel model)
        {
            return new MemberFunctionInfo
            {
                FunctionId = model.FunctionId,
                MemberId = model.MemberId,
                MemberType = (MemberType)model.MemberType,
                MemberName = GetMemberName(model.MemberId, (MemberType)model.MemberType),
                PermissionValue = (FunctionPermission)model.PermissionValue
            };
        }

        private static FunctionInfo Map(FunctionModel model)
        {
            return new FunctionInfo
            {
                ID = model.ID,
                Name = model.Name,
                ParentId = model.ParentId,
                Url = model.Url,
                IconClass = model.IconClass,
                Target = model.Target,
                Command = model.Command,
                Remark = model.Remark,
                Sort = model.Sort,
                func_name_cn = model.func_name_cn,
                func_name_tw = model.func_name_tw,
                func_name_ja = model.func_name_ja,
                func_name_en = model.func_name_en
            };
        }
    }
}
