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
    /// The members' rights on the functions of the administration (table MemberFunctionModel).
    /// </summary>
    public partial class FunctionService : EDoc2ServiceBase, IFunctionService, IBaseService
    {
        private OrganizationServiceManager OrgServiceMgr;

        public FunctionService(OrganizationServiceManager orgServiceMgr)
        {
            OrgServiceMgr = orgServiceMgr;
            Initialize(orgServiceMgr.Instance);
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
            throw new NotImplementedException();
        }

        public List<FunctionInfo> GetTopFunctionInfos()
        {
            throw new NotImplementedException();
        }

        public List<FunctionInfo> GetChildren(string functionId)
        {
            throw new NotImplementedException();
        }

        public List<MemberFunctionInfo> GetMemberFunction(string functionId)
        {
            return OrgServiceMgr.DataProviderManager.MemberFunctionDataProvider.Query(m => m.FunctionId == functionId).Select(m => new MemberFunctionInfo
            {
                MemberId = m.MemberId,
                MemberType = (MemberType)m.MemberType,
                PermissionValue = (FunctionPermission)m.PermissionValue
            }).ToList();
        }

        public void SetFunctionMembers(string operatorId, string functionId, List<MemberFunctionInfo> members)
        {
            foreach (MemberFunctionModel model in OrgServiceMgr.DataProviderManager.MemberFunctionDataProvider.Query(m => m.FunctionId == functionId))
            {
                OrgServiceMgr.DataProviderManager.MemberFunctionDataProvider.Delete(model);
            }
            foreach (MemberFunctionInfo member in members)
            {
                OrgServiceMgr.DataProviderManager.MemberFunctionDataProvider.Insert(new MemberFunctionModel
                {
                    FunctionId = functionId,
                    MemberId = member.MemberId,
                    MemberType = (int)member.MemberType,
                    PermissionValue = (int)member.PermissionValue
                });
            }
        }
    }
}
