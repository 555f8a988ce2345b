namespace MelvoZa.Data
{
    public partial class DataProviderManager
    {
        public DataProviderBase<DataEntities.DmsTemplateDataEntity> DmsTemplateDataProvider { get; } = new DataProviderBase<DataEntities.DmsTemplateDataEntity>();

        public DataProviderBase<DataEntities.DmsMenuConfigDataEntity> DmsMenuConfigDataProvider { get; } = new DataProviderBase<DataEntities.DmsMenuConfigDataEntity>();

        public DataProviderBase<DataEntities.DmsModuleMenuDataEntity> DmsModuleMenuDataProvider { get; } = new DataProviderBase<DataEntities.DmsModuleMenuDataEntity>();

        public DataProviderBase<DataEntities.DmsQuickNavigationDataEntity> DmsQuickNavigationDataProvider { get; } = new DataProviderBase<DataEntities.DmsQuickNavigationDataEntity>();

        public DataProviderBase<DataEntities.DmsPlanDataEntity> DmsPlanDataProvider { get; } = new DataProviderBase<DataEntities.DmsPlanDataEntity>();

        public DataProviderBase<DataEntities.DmsTaskDataEntity> DmsTaskDataProvider { get; } = new DataProviderBase<DataEntities.DmsTaskDataEntity>();

        public DataProviderBase<DataEntities.DmsCronPlanDataEntity> DmsCronPlanDataProvider { get; } = new DataProviderBase<DataEntities.DmsCronPlanDataEntity>();

        public DataProviderBase<DataEntities.DmsCronTaskDataEntity> DmsCronTaskDataProvider { get; } = new DataProviderBase<DataEntities.DmsCronTaskDataEntity>();

        public DataProviderBase<DataEntities.DmsFolderIPLimitDataEntity> DmsFolderIPLimitDataProvider { get; } = new DataProviderBase<DataEntities.DmsFolderIPLimitDataEntity>();

        public DataProviderBase<DataEntities.DmsFileAntivirusDataEntity> DmsFileAntivirusDataProvider { get; } = new DataProviderBase<DataEntities.DmsFileAntivirusDataEntity>();

        public DataProviderBase<DataEntities.DmsScanLocalControlDataEntity> DmsScanLocalControlDataProvider { get; } = new DataProviderBase<DataEntities.DmsScanLocalControlDataEntity>();

        public DataProviderBase<DataEntities.DmsSubNavigationDataEntity> DmsSubNavigationDataProvider { get; } = new DataProviderBase<DataEntities.DmsSubNavigationDataEntity>();

        public DataProviderBase<DataEntities.DmsInfoBarDataEntity> DmsInfoBarDataProvider { get; } = new DataProviderBase<DataEntities.DmsInfoBarDataEntity>();

        public DataProviderBase<DataEntities.DmsInfoBarSourceDataEntity> DmsInfoBarSourceDataProvider { get; } = new DataProviderBase<DataEntities.DmsInfoBarSourceDataEntity>();

        public DataProviderBase<DataEntities.DmsFolderMailTemplateDataEntity> DmsFolderMailTemplateDataProvider { get; } = new DataProviderBase<DataEntities.DmsFolderMailTemplateDataEntity>();

        public DataProviderBase<DataEntities.MwProcessStrategyDataEntity> MwProcessStrategyDataProvider { get; } = new DataProviderBase<DataEntities.MwProcessStrategyDataEntity>();

        public DataProviderBase<DataEntities.DmsFileFuseBackupDataEntity> DmsFileFuseBackupDataProvider { get; } = new DataProviderBase<DataEntities.DmsFileFuseBackupDataEntity>();

        public DataProviders.DmsFileDecryptDataProvider DmsFileDecryptDataProvider { get; } = new DataProviders.DmsFileDecryptDataProvider();
    }
}
