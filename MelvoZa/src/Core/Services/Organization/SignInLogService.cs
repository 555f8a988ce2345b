using System.Collections;
using MelvoZa.Api.Services.Organization;
using MelvoZa.Dto.Org;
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

        /// <summary>
        /// Deletes the sign-ins up to searchInfo.SignInEndDate (all when it is null); returns how many.
        /// </summary>
        public int Delete(SignInLogSearchInfo searchInfo)
        {
            if (searchInfo.SignInEndDate == null)
            {
                return OrgServiceMgr.DataProviderManager.LogLoginDataProvider.UpdateBYHQL("delete from LogLoginDataEntity", null);
            }
            return OrgServiceMgr.DataProviderManager.LogLoginDataProvider.UpdateBYHQL("delete from LogLoginDataEntity where LoginTime <= :endDate",
                new Hashtable { { "endDate", searchInfo.SignInEndDate.Value } });
        }
    }
}
