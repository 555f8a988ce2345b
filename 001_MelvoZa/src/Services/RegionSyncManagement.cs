using System;

namespace MelvoZa.Services
{
    public class RegionSyncManagement : EDoc2ServiceBase, IRegionSyncManagement, IBaseManagement
    {
        public int CreateAndTriggerPassivePlan(string token, int fileVerId, int targetRegionId, int sourceRegionId)
        {
            throw new NotImplementedException();
        }
    }
}
