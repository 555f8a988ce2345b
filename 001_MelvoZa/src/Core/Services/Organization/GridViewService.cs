using MelvoZa.Api.Services.Organization;
using MelvoZa.Services;

namespace MelvoZa.Core.Services.Organization
{
    /// <summary>
    /// The saved column views of the user lists.
    /// </summary>
    public class GridViewService : EDoc2ServiceBase, IGridViewService, IBaseService
    {
        private OrganizationServiceManager OrgServiceMgr;

        public GridViewService(OrganizationServiceManager orgServiceMgr)
        {
            OrgServiceMgr = orgServiceMgr;
            Initialize(orgServiceMgr.Instance);
        }
    }
}
