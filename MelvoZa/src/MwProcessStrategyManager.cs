using System.Collections.Generic;
using System.Linq;
using MelvoZa.Data.DataEntities;

namespace MelvoZa
{
    /// <summary>
    /// The process strategies of folders and files, as stored.
    /// </summary>
    public class MwProcessStrategyManager
    {
        private readonly IEDoc2Instance instance;

        public MwProcessStrategyManager(IEDoc2Instance instance)
        {
            this.instance = instance;
        }

        public int GetProcessStrategyByKey(int entryId, int entryType, out List<MwProcessStrategyDataEntity> strategies)
        {
            strategies = instance.DataProviderManager.MwProcessStrategyDataProvider.Query(p => p.StgEntryId == entryId && p.StgEntryType == entryType).ToList();
            return 0;
        }

        public int GetProcessStrategyByKeys(List<int> entryIds, int entryType, out List<MwProcessStrategyDataEntity> strategies)
        {
            strategies = instance.DataProviderManager.MwProcessStrategyDataProvider.Query(p => entryIds.Contains(p.StgEntryId) && p.StgEntryType == entryType).ToList();
            return 0;
        }

        public int GetAllProcessStrategy(out List<MwProcessStrategyDataEntity> strategies)
        {
            strategies = instance.DataProviderManager.MwProcessStrategyDataProvider.Select().ToList();
            return 0;
        }

        /// <summary>
        /// Saves the strategy of its entry, entry type and process type: replaces the one stored, or adds it.
        /// </summary>
        public int SetProcessStrategy(MwProcessStrategyDataEntity strategy)
        {
            var provider = instance.DataProviderManager.MwProcessStrategyDataProvider;
            var stored = provider.SelectFirstOrDefault(p => p.StgEntryId == strategy.StgEntryId && p.StgEntryType == strategy.StgEntryType && p.StgProcType == strategy.StgProcType);
            if (stored == null)
            {
                provider.Insert(strategy);
            }
            else
            {
                strategy.StgId = stored.StgId;
                provider.Update(strategy);
            }
            return 0;
        }
    }
}
