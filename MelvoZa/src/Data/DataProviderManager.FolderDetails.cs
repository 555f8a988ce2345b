namespace MelvoZa.Data
{
    public partial class DataProviderManager
    {
        public DataProviderBase<DataEntities.DmsFolderSecurityStrategyDataEntity> DmsFolderSecurityStrategyDataProvider { get; } = new DataProviderBase<DataEntities.DmsFolderSecurityStrategyDataEntity>();

        public DataProviderBase<DataEntities.DmsIndexSiteDataEntity> DmsIndexSiteDataProvider { get; } = new DataProviderBase<DataEntities.DmsIndexSiteDataEntity>();

        public DataProviderBase<DataEntities.DmsIndexCoreDataEntity> DmsIndexCoreDataProvider { get; } = new DataProviderBase<DataEntities.DmsIndexCoreDataEntity>();

        public DataProviderBase<DataEntities.DmsMapNodeDataEntity> DmsMapNodeDataProvider { get; } = new DataProviderBase<DataEntities.DmsMapNodeDataEntity>();

        public DataProviderBase<DataEntities.DmsCustomEventDataEntity> DmsCustomEventDataProvider { get; } = new DataProviderBase<DataEntities.DmsCustomEventDataEntity>();

        public DataProviderBase<DataEntities.DmsSecEntryDataEntity> DmsSecEntryDataProvider { get; } = new DataProviderBase<DataEntities.DmsSecEntryDataEntity>();

        public DataProviderBase<DataEntities.DmsFolderConfigDataEntity> DmsFolderConfigDataProvider { get; } = new DataProviderBase<DataEntities.DmsFolderConfigDataEntity>();

        public DataProviderBase<DataEntities.DmsPermissionTemplateDataEntity> DmsPermissionTemplateDataProvider { get; } = new DataProviderBase<DataEntities.DmsPermissionTemplateDataEntity>();

        public DataProviderBase<DataEntities.DmsSecLevelDataEntity> DmsSecLevelDataProvider { get; } = new DataProviderBase<DataEntities.DmsSecLevelDataEntity>();
    }
}
