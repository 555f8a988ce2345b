using System.Collections.Generic;
using System.Linq;
using MelvoZa.Common;
using MelvoZa.Data.DataEntities;
using MelvoZa.FDFS;
using MelvoZa.Rule;

namespace MelvoZa.Services
{
    public partial class FDFSManagement
    {
        /// <summary>
        /// Adds the storage rule; answers its id.
        /// </summary>
        public int CreateStorageRule(string token, EDoc2StorageRule storageRule, out int storageRuleId)
        {
            var entity = new DmsStorageRuleDataEntity();
            CopyStorageRule(storageRule, entity);
            _instance.DataProviderManager.StorageRuleDataProvider.Insert(entity);
            storageRuleId = entity.StorageRuleId;
            return storageRuleId;
        }

        /// <summary>
        /// Saves the storage rule; answers 0 when there is none of its id.
        /// </summary>
        public int UpdateStorageRule(string token, EDoc2StorageRule storageRule)
        {
            var provider = _instance.DataProviderManager.StorageRuleDataProvider;
            DmsStorageRuleDataEntity entity = provider.SelectByPrimaryKeys(storageRule.StorageRuleId);
            if (entity == null)
            {
                return 0;
            }
            CopyStorageRule(storageRule, entity);
            provider.Update(entity);
            return entity.StorageRuleId;
        }

        public int DeleteStorageRule(string token, int storageRuleId)
        {
            return _instance.DataProviderManager.StorageRuleDataProvider.DeleteByPrimaryKeys(storageRuleId) == 0 ? 0 : storageRuleId;
        }

        public int GetStorageRuleById(int storageRuleId, ref EDoc2StorageRule storageRule)
        {
            DmsStorageRuleDataEntity entity = _instance.DataProviderManager.StorageRuleDataProvider.SelectByPrimaryKeys(storageRuleId);
            if (entity == null)
            {
                return (int)EDocErrorCode.Unsuccessful;
            }
            storageRule = ToStorageRule(entity);
            return (int)EDocErrorCode.Success;
        }

        /// <summary>
        /// The storage rules of the kind, in their order, each with the rule it names.
        /// </summary>
        public int GetStorageRuleByStorageRuleType(StorageRuleType storageRuleType, out IList<EDoc2StorageRule> storageRules)
        {
            int type = (int)storageRuleType;
            storageRules = _instance.DataProviderManager.StorageRuleDataProvider.Query(s => s.StorageRuleType == type)
                .OrderBy(s => s.RuleSort)
                .ThenBy(s => s.StorageRuleId)
                .Select(ToStorageRule)
                .ToList();
            return (int)EDocErrorCode.Success;
        }

        private EDoc2StorageRule ToStorageRule(DmsStorageRuleDataEntity entity)
        {
            EDoc2Rule rule;
            _instance.RuleManagement.GetRuleByRuleId(entity.RuleId, out rule);
            return new EDoc2StorageRule
            {
                StorageRuleId = entity.StorageRuleId,
                RuleId = entity.RuleId,
                RuleName = entity.RuleName,
                RuleSort = entity.RuleSort,
                StorageRuleType = (StorageRuleType)entity.StorageRuleType,
                IsApply = entity.IsApply,
                Rule = rule
            };
        }

        private static void CopyStorageRule(EDoc2StorageRule storageRule, DmsStorageRuleDataEntity entity)
        {
            entity.RuleId = storageRule.RuleId;
            entity.RuleName = storageRule.RuleName;
            entity.RuleSort = storageRule.RuleSort;
            entity.StorageRuleType = (int)storageRule.StorageRuleType;
            entity.IsApply = storageRule.IsApply;
        }
    }
}
