using System.Collections.Generic;
using System.Linq;
using MelvoZa.Api.Services.Organization;
using MelvoZa.Data.DataEntities;
using MelvoZa.Dto.Org;
using MelvoZa.Services;

namespace MelvoZa.Core.Services.Organization
{
    /// <summary>
    /// Permissions of members on organisation objects (table OrgPermissionModel).
    /// </summary>
    public partial class PermissionService : EDoc2ServiceBase, IPermissionService, IBaseService
    {
        private OrganizationServiceManager OrgServiceMgr;

        public PermissionService(OrganizationServiceManager orgServiceMgr)
        {
            OrgServiceMgr = orgServiceMgr;
            Initialize(orgServiceMgr.Instance);
        }

        public void ClearPermission(string operatorId, PermissionType objectType, string objectId)
        {
            int type = (int)objectType;
            var provider = OrgServiceMgr.DataProviderManager.OrgPermissionDataProvider;
            foreach (OrgPermissionModel model in provider.Query(p => p.ObjectType == type && p.ObjectId == objectId))
            {
                provider.Delete(model);
            }
        }

        public void SetPermission(string operatorId, PermissionType objectType, List<PermissionInfo> permissions)
        {
            foreach (PermissionInfo permission in permissions)
            {
                OrgServiceMgr.DataProviderManager.OrgPermissionDataProvider.Insert(new OrgPermissionModel
                {
                    ObjectType = (int)objectType,
                    ObjectId = permission.ObjectId,
                    MemberId = permission.MemberId,
                    MemberType = (int)permission.MemberType,
                    Value = permission.Value
                });
            }
        }

        public List<PermissionInfo> GetDepartmentPermissionInfos(string departmentId, PermissionType objectType)
        {
            int type = (int)objectType;
            var functionService = (FunctionService)OrgServiceMgr.FunctionService;
            return OrgServiceMgr.DataProviderManager.OrgPermissionDataProvider.Query(p => p.ObjectType == type && p.ObjectId == departmentId).Select(p => new PermissionInfo
            {
                ObjectId = p.ObjectId,
                ObjectType = objectType,
                MemberId = p.MemberId,
                MemberType = (MemberType)p.MemberType,
                MemberName = functionService.GetMemberName(p.MemberId, (MemberType)p.MemberType),
                Value = p.Value
            }).ToList();
        }
    }
}
