using System;
using MelvoZa.Data.DataEntities;
using MelvoZa.Dto.Org;
using MelvoZa.Services;

namespace MelvoZa.Core.Services.Organization
{
    /// <summary>
    /// The departments of the organisation (table DepartmentModel).
    /// </summary>
    public class DepartmentService : EDoc2ServiceBase, IDepartmentService, IBaseService
    {
        private OrganizationServiceManager OrgServiceMgr;

        public DepartmentService(OrganizationServiceManager orgServiceMgr)
        {
            OrgServiceMgr = orgServiceMgr;
            Initialize(orgServiceMgr.Instance);
        }

        public DepartmentInfo GetTopDepartment()
        {
            return Map(OrgServiceMgr.DataProviderManager.DepartmentDataProvider.SelectFirstOrDefault(d => d.ParentId == null || d.ParentId == ""));
        }

        /// <summary>
        /// Makes the department under the top department, and its manager position under the position
        /// ManagerPositionInfo.ParentId names.
        /// </summary>
        public DepartmentInfo Create(string operatorId, DepartmentCreateInfo info)
        {
            DepartmentInfo top = GetTopDepartment();
            return CreateDepartment(Guid.NewGuid().ToString("N"), top == null ? string.Empty : top.ID, operatorId, info);
        }

        /// <summary>
        /// Writes the department with the given id and parent, and its manager position.
        /// </summary>
        internal DepartmentInfo CreateDepartment(string departmentId, string parentId, string operatorId, DepartmentCreateInfo info)
        {
            string managerPositionId = null;
            if (info.ManagerPositionInfo != null)
            {
                managerPositionId = ((PositionService)OrgServiceMgr.PositionService).CreatePosition(Guid.NewGuid().ToString("N"), departmentId, operatorId, info.ManagerPositionInfo).ID;
            }
            var model = new DepartmentModel
            {
                ID = departmentId,
                Name = info.Name,
                ParentId = parentId,
                ManagerPositionId = managerPositionId,
                CreatorId = operatorId,
                CreateTime = DateTime.Now
            };
            OrgServiceMgr.DataProviderManager.DepartmentDataProvider.Insert(model);
            return Map(model);
        }

        private static DepartmentInfo Map(DepartmentModel model)
        {
            if (model == null)
            {
                return null;
            }
            return new DepartmentInfo
            {
                ID = model.ID,
                IdentityId = model.IdentityId,
                Name = model.Name,
                ParentId = model.ParentId,
                ManagerPositionId = model.ManagerPositionId,
                CreatorId = model.CreatorId,
                CreateTime = model.CreateTime
            };
        }

        public DepartmentInfo GetParentDepartmentByIdentityId(int identityId)
        {
            throw new NotImplementedException();
        }
    }
}
