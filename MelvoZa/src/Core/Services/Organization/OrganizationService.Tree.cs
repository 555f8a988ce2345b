using System.Collections.Generic;
using System.Linq;
using MelvoZa.Dto.Org;
using MelvoZa.Dto.Org.Exceptions;

namespace MelvoZa.Core.Services.Organization
{
    public partial class OrganizationService
    {
        public OrganizationInfo GetOrganizationInfo(string orgId, OrganizationType orgType)
        {
            var providers = OrgServiceMgr.DataProviderManager;
            if (orgType == OrganizationType.Department)
            {
                DepartmentInfo department = OrgServiceMgr.DepartmentService.GetDepartmentById(orgId)
                    ?? throw new OrganizationException("ex_departmentNotFound", "The department does not exist.");
                OrganizationInfo node = DepartmentNode(department);
                node.Children = OrgServiceMgr.DepartmentService.GetChildDepartments(orgId).Select(DepartmentNode)
                    .Concat(providers.PositionDataProvider.Query(p => p.DepartmentId == orgId).OrderBy(p => p.Sort).ToList()
                        .Select(p => PositionNode(OrgServiceMgr.PositionService.GetPositionById(p.ID)))).ToList();
                node.HaveChildren = node.Children.Count > 0;
                return node;
            }
            PositionInfo position = OrgServiceMgr.PositionService.GetPositionById(orgId)
                ?? throw new OrganizationException("ex_positionNotFound", "The position does not exist.");
            OrganizationInfo positionNode = PositionNode(position);
            positionNode.Children = OrgServiceMgr.PositionService.GetChildPositions(orgId).Select(PositionNode).ToList();
            return positionNode;
        }

        public OrganizationInfo GetPositionOrganizationInfo(string positionId)
        {
            return GetOrganizationInfo(positionId, OrganizationType.Position);
        }

        public OrganizationInfo GetAllPositionOrganizationInfo()
        {
            return GetPositionOrganizationInfo(OrgServiceMgr.PositionService.GetTopPosition().ID);
        }

        public OrganizationInfo FiltrateAndFillByPermission(string userId, OrganizationInfo info)
        {
            if (info == null)
            {
                return null;
            }
            info.PermissionValue = OrgServiceMgr.PermissionService.CalculationalPermission(userId, info.ID, info.OrganizationType);
            if (info.Children != null)
            {
                info.Children.ForEach(c => c.PermissionValue = OrgServiceMgr.PermissionService.CalculationalPermission(userId, c.ID, c.OrganizationType));
                info.Children = info.Children.Where(c => c.PermissionValue != 0).ToList();
            }
            return info.PermissionValue == 0 && (info.Children == null || info.Children.Count == 0) ? null : info;
        }

        private OrganizationInfo DepartmentNode(DepartmentInfo department)
        {
            var providers = OrgServiceMgr.DataProviderManager;
            return new OrganizationInfo
            {
                ID = department.ID,
                Name = department.Name,
                ParentId = department.ParentId,
                ManagerPositionId = department.ManagerPositionId,
                OrganizationType = OrganizationType.Department,
                HaveChildren = providers.DepartmentDataProvider.QueryCount(d => d.ParentId == department.ID) > 0
                    || providers.PositionDataProvider.QueryCount(p => p.DepartmentId == department.ID) > 0
            };
        }

        private OrganizationInfo PositionNode(PositionInfo position)
        {
            return new OrganizationInfo
            {
                ID = position.ID,
                Name = position.Name,
                ParentId = position.ParentId,
                OrganizationType = position.PositionType,
                HaveChildren = OrgServiceMgr.DataProviderManager.PositionDataProvider.QueryCount(p => p.ParentId == position.ID) > 0
            };
        }

        public OrganizationInfo GetRoot(bool loadAll)
        {
            return GetOrganizationInfo(OrgServiceMgr.DepartmentService.GetTopDepartment().ID, OrganizationType.Department, loadAll);
        }

        public OrganizationInfo GetOrganizationInfo(string orgId, OrganizationType orgType, bool loadAll)
        {
            OrganizationInfo node = GetOrganizationInfo(orgId, orgType);
            if (loadAll)
            {
                node.Children = node.Children.Select(c => GetOrganizationInfo(c.ID, c.OrganizationType == OrganizationType.Department ? OrganizationType.Department : OrganizationType.Position, true)).ToList();
            }
            return node;
        }
    }
}
