using System;
using System.Collections.Generic;
using MelvoZa.Api.Services.Organization;
using MelvoZa.Dto.Org;
using MelvoZa.Services;

namespace MelvoZa.Core.Services.Organization
{
    /// <summary>
    /// The counts of automatic sign-ins.
    /// </summary>
    public class AutomaticStatisticsLoginService : EDoc2ServiceBase, IAutomaticStatisticsLoginService, IBaseService
    {
        private OrganizationServiceManager OrgServiceMgr;

        public AutomaticStatisticsLoginService(OrganizationServiceManager orgServiceMgr)
        {
            OrgServiceMgr = orgServiceMgr;
            Initialize(orgServiceMgr.Instance);
        }

        public List<LoginStatisticsInfo> ExportAutomaticStatisticsLogin(SelectContext context)
        {
            throw new NotImplementedException();
        }

        public LoginStatisticsInfo GetLoginstatisticsInfo(int id)
        {
            throw new NotImplementedException();
        }
    }
}
