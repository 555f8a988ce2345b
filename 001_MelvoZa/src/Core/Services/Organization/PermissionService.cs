using System;
using System.Collections.Generic;
using MelvoZa.Api.Services.Organization;
using MelvoZa.Dto.Org;
using MelvoZa.Services;

namespace MelvoZa.Core.Services.Organization
{
    /// <summary>
    /// Permissions of members on organisation objects.
    /// </summary>
    public class PermissionService : EDoc2ServiceBase, IPermissionService, IBaseService
    {
        private OrganizationServiceManager OrgServiceMgr;

        public PermissionService(OrganizationServiceManager orgServiceMgr)
        {
            OrgServiceMgr = orgServiceMgr;
            Initialize(orgServiceMgr.Instance);
        }

        public void ClearPermission(string operatorId, PermissionType objectType, string objectId)
        {
            throw new NotImplementedException();
        }

        public void SetPermission(string operatorId, PermissionType objectType, List<PermissionInfo> permissions)
        {
            throw new NotImplementedException();
        }
    }
}
