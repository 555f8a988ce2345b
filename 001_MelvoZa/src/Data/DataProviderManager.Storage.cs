namespace MelvoZa.Data
{
    /// <summary>
    /// The data providers of rules, storage rules and folder settings.
    /// </summary>
    public partial class DataProviderManager
    {
        public DataProviderBase<DataEntities.DmsRuleCatalogDataEntity> RuleCatalogDataProvider { get; } = new DataProviderBase<DataEntities.DmsRuleCatalogDataEntity>();

        public DataProviderBase<DataEntities.DmsRuleDataEntity> RuleDataProvider { get; } = new DataProviderBase<DataEntities.DmsRuleDataEntity>();

        public DataProviderBase<DataEntities.DmsRuleConditionGroupDataEntity> RuleConditionGroupDataProvider { get; } = new DataProviderBase<DataEntities.DmsRuleConditionGroupDataEntity>();

        public DataProviderBase<DataEntities.DmsRuleConditionDataEntity> RuleConditionDataProvider { get; } = new DataProviderBase<DataEntities.DmsRuleConditionDataEntity>();

        public DataProviderBase<DataEntities.DmsFolderCfgDataEntity> FolderCfgDataProvider { get; } = new DataProviderBase<DataEntities.DmsFolderCfgDataEntity>();

        public DataProviderBase<DataEntities.DmsStorageRuleDataEntity> StorageRuleDataProvider { get; } = new DataProviderBase<DataEntities.DmsStorageRuleDataEntity>();
    }
}
