namespace MelvoZa.Data
{
    /// <summary>
    /// The data providers of import plans, their runs and logs, region synchronisation plans, their runs and logs, union servers, union sync plans, their runs and logs, sync client strategies and computers, client packages, their upgrading strategies and installation reports, region address segments, synchronisation settings and preview addresses, storage servers, areas and directories, rules, storage rules and folder settings.
    /// </summary>
    public partial class DataProviderManager
    {
        public DataProviderBase<DataEntities.DmsRuleCatalogDataEntity> RuleCatalogDataProvider { get; } = new DataProviderBase<DataEntities.DmsRuleCatalogDataEntity>();

        public DataProviderBase<DataEntities.DmsRuleDataEntity> RuleDataProvider { get; } = new DataProviderBase<DataEntities.DmsRuleDataEntity>();

        public DataProviderBase<DataEntities.DmsRuleConditionGroupDataEntity> RuleConditionGroupDataProvider { get; } = new DataProviderBase<DataEntities.DmsRuleConditionGroupDataEntity>();

        public DataProviderBase<DataEntities.DmsRuleConditionDataEntity> RuleConditionDataProvider { get; } = new DataProviderBase<DataEntities.DmsRuleConditionDataEntity>();

        public DataProviderBase<DataEntities.DmsFolderCfgDataEntity> FolderCfgDataProvider { get; } = new DataProviderBase<DataEntities.DmsFolderCfgDataEntity>();

        public DataProviderBase<DataEntities.DmsImportSyncPlanDataEntity> ImportSyncPlanDataProvider { get; } = new DataProviderBase<DataEntities.DmsImportSyncPlanDataEntity>();

        public DataProviderBase<DataEntities.DmsImportSyncTaskDataEntity> ImportSyncTaskDataProvider { get; } = new DataProviderBase<DataEntities.DmsImportSyncTaskDataEntity>();

        public DataProviderBase<DataEntities.DmsImportSyncLogDataEntity> ImportSyncLogDataProvider { get; } = new DataProviderBase<DataEntities.DmsImportSyncLogDataEntity>();

        public DataProviderBase<DataEntities.DmsRegionSyncPlanDataEntity> RegionSyncPlanDataProvider { get; } = new DataProviderBase<DataEntities.DmsRegionSyncPlanDataEntity>();

        public DataProviderBase<DataEntities.DmsRegionSyncTaskDataEntity> RegionSyncTaskDataProvider { get; } = new DataProviderBase<DataEntities.DmsRegionSyncTaskDataEntity>();

        public DataProviderBase<DataEntities.DmsRegionSyncLogDataEntity> RegionSyncLogDataProvider { get; } = new DataProviderBase<DataEntities.DmsRegionSyncLogDataEntity>();

        public DataProviderBase<DataEntities.DmsUnionSyncDataEntity> UnionSyncDataProvider { get; } = new DataProviderBase<DataEntities.DmsUnionSyncDataEntity>();

        public DataProviderBase<DataEntities.DmsUnionSyncPlanDataEntity> UnionSyncPlanDataProvider { get; } = new DataProviderBase<DataEntities.DmsUnionSyncPlanDataEntity>();

        public DataProviderBase<DataEntities.DmsUnionSyncTaskDataEntity> UnionSyncTaskDataProvider { get; } = new DataProviderBase<DataEntities.DmsUnionSyncTaskDataEntity>();

        public DataProviderBase<DataEntities.DmsUnionSyncLogDataEntity> UnionSyncLogDataProvider { get; } = new DataProviderBase<DataEntities.DmsUnionSyncLogDataEntity>();

        public DataProviderBase<DataEntities.DmsClientSyncStrategyDataEntity> ClientSyncStrategyDataProvider { get; } = new DataProviderBase<DataEntities.DmsClientSyncStrategyDataEntity>();

        public DataProviderBase<DataEntities.DmsUserClientDataEntity> UserClientDataProvider { get; } = new DataProviderBase<DataEntities.DmsUserClientDataEntity>();

        public DataProviderBase<DataEntities.DmsUpdatedVersionDataEntity> UpdatedVersionDataProvider { get; } = new DataProviderBase<DataEntities.DmsUpdatedVersionDataEntity>();

        public DataProviderBase<DataEntities.DmsUpgradingStrategyDataEntity> UpgradingStrategyDataProvider { get; } = new DataProviderBase<DataEntities.DmsUpgradingStrategyDataEntity>();

        public DataProviderBase<DataEntities.Dms_installationLogDataEntity> Dms_installationLogDataProvider { get; } = new DataProviderBase<DataEntities.Dms_installationLogDataEntity>();

        public DataProviderBase<DataEntities.RegionIpSegmentDataEntity> RegionIpSegmentDataProvider { get; } = new DataProviderBase<DataEntities.RegionIpSegmentDataEntity>();

        public DataProviderBase<DataEntities.RegionSyncConfigDataEntity> RegionSyncConfigDataProvider { get; } = new DataProviderBase<DataEntities.RegionSyncConfigDataEntity>();

        public DataProviderBase<DataEntities.ConverterRegionPreviewUrlDataEntity> ConverterRegionPreviewUrlDataProvider { get; } = new DataProviderBase<DataEntities.ConverterRegionPreviewUrlDataEntity>();

        public DataProviderBase<DataEntities.DmsStorageServerDataEntity> StorageServerDataProvider { get; } = new DataProviderBase<DataEntities.DmsStorageServerDataEntity>();

        public DataProviderBase<DataEntities.DmsStorageAreaDataEntity> StorageAreaDataProvider { get; } = new DataProviderBase<DataEntities.DmsStorageAreaDataEntity>();

        public DataProviderBase<DataEntities.DmsStorageDirDataEntity> StorageDirDataProvider { get; } = new DataProviderBase<DataEntities.DmsStorageDirDataEntity>();

        public DataProviderBase<DataEntities.DmsStorageRuleDataEntity> StorageRuleDataProvider { get; } = new DataProviderBase<DataEntities.DmsStorageRuleDataEntity>();
    }
}
