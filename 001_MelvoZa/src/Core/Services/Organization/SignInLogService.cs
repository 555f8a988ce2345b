using MelvoZa.Api.Services.Organization;
using MelvoZa.Services;

namespace MelvoZa.Core.Services.Organization
{
    /// <summary>
    /// The sign-in log.
    /// </summary>
    public class SignInLogService : EDoc2ServiceBase, ISignInLogService, IBaseService
    {
        private OrganizationServiceManager OrgServiceMgr;

        public SignInLogService(OrganizationServiceManager orgServiceMgr)
        {
            OrgServiceMgr = orgServiceMgr;
            Initialize(orgServiceMgr.Instance);
        }
    }
}
