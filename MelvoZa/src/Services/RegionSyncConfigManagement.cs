using MelvoZa.Common;
using MelvoZa.Data.DataEntities;

namespace MelvoZa.Services
{
    public class RegionSyncConfigManagement : EDoc2ServiceBase, IRegionSyncConfigManagement, IBaseManagement
    {
        public int GetThreadCount(int planId, out int threadCount)
        {
            RegionSyncConfigDataEntity config = Find(planId);
            threadCount = config?.ThreadCount ?? 0;
            return Found(config);
        }

        public int GetByteSize(int planId, out int byteSize)
        {
            RegionSyncConfigDataEntity config = Find(planId);
            byteSize = config?.ByteSize ?? 0;
            return Found(config);
        }

        public int GetBeginDate(int planId, out string beginDate)
        {
            RegionSyncConfigDataEntity config = Find(planId);
            beginDate = config?.BeginDate;
            return Found(config);
        }

        /// <summary>
        /// Adds or replaces the plan's settings.
        /// </summary>
        public int Save(int planId, int threadCount, int byteSize, string beginDate)
        {
            var provider = _instance.DataProviderManager.RegionSyncConfigDataProvider;
            RegionSyncConfigDataEntity config = Find(planId) ?? new RegionSyncConfigDataEntity { PlanId = planId };
            config.ThreadCount = threadCount;
            config.ByteSize = byteSize;
            config.BeginDate = beginDate;
            if (config.Id == 0)
            {
                provider.Insert(config);
            }
            else
            {
                provider.Update(config);
            }
            return (int)EDocErrorCode.Success;
        }

        public int Delete(int planId)
        {
            RegionSyncConfigDataEntity config = Find(planId);
            if (config == null)
            {
                return (int)EDocErrorCode.Unsuccessful;
            }
            _instance.DataProviderManager.RegionSyncConfigDataProvider.Delete(config);
            return (int)EDocErrorCode.Success;
        }

        private RegionSyncConfigDataEntity Find(int planId)
        {
            return _instance.DataProviderManager.RegionSyncConfigDataProvider.SelectFirstOrDefault(c => c.PlanId == planId);
        }

        private static int Found(RegionSyncConfigDataEntity config)
        {
            return config == null ? (int)EDocErrorCode.Unsuccessful : (int)EDocErrorCode.Success;
        }
    }
}
