using System;
using MelvoZa.Data.DataEntities;
using MelvoZa.Dto.Org;
using MelvoZa.Services;

namespace MelvoZa.Core.Services.Organization
{
    /// <summary>
    /// The positions of the organisation (table PositionModel).
    /// </summary>
    public class PositionService : EDoc2ServiceBase, IPositionService, IBaseService
    {
        private OrganizationServiceManager OrgServiceMgr;

        public PositionService(OrganizationServiceManager orgServiceMgr)
        {
            OrgServiceMgr = orgServiceMgr;
            Initialize(orgServiceMgr.Instance);
        }

        public PositionInfo GetTopPosition()
        {
            return Map(OrgServiceMgr.DataProviderManager.PositionDataProvider.SelectFirstOrDefault(p => p.ParentId == null || p.ParentId == ""));
        }

        /// <summary>
        /// Writes the position with the given id in the given department.
        /// </summary>
        internal PositionInfo CreatePosition(string positionId, string departmentId, string operatorId, PositionCreateInfo info)
        {
            var model = new PositionModel
            {
                ID = positionId,
                Name = info.Name,
                ParentId = info.ParentId,
                DepartmentId = departmentId,
                CreatorId = operatorId,
                CreateTime = DateTime.Now
            };
            OrgServiceMgr.DataProviderManager.PositionDataProvider.Insert(model);
            return Map(model);
        }

        private static PositionInfo Map(PositionModel model)
        {
            if (model == null)
            {
                return null;
            }
            return new PositionInfo
            {
                ID = model.ID,
                IdentityId = model.IdentityId,
                Name = model.Name,
                ParentId = model.ParentId,
                DepartmentId = model.DepartmentId,
                CreatorId = model.CreatorId,
                CreateTime = model.CreateTime
            };
        }

        public PositionInfo GetParentPositionByIdentityId(int identityId)
        {
            throw new NotImplementedException();
        }
    }
}
