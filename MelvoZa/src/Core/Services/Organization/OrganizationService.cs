using MelvoZa.Api.Services.Organization;
using MelvoZa.Services;

namespace MelvoZa.Core.Services.Organization
{
    /// <summary>
    /// The organisation tree of departments and positions.
    /// </summary>
    public partial class OrganizationService : EDoc2ServiceBase, IOrganizationService, IBaseService
    {
        private OrganizationServiceManager OrgServiceMgr;

        public OrganizationService(OrganizationServiceManager orgServiceMgr)
        {
            OrgServiceMgr = orgServiceMgr;
            Initialize(orgServiceMgr.Instance);
        }
    }
}
