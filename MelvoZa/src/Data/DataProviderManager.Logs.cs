namespace MelvoZa.Data
{
    public partial class DataProviderManager
    {
        public DataProviderBase<DataEntities.ArchiveRecordDataEntity> ArchiveRecordDataProvider { get; } = new DataProviderBase<DataEntities.ArchiveRecordDataEntity>();

        public DataProviderBase<DataEntities.DmsIndexDataEntity> DmsIndexDataProvider { get; } = new DataProviderBase<DataEntities.DmsIndexDataEntity>();

        public DataProviderBase<DataEntities.DmsFolderAnalyzerDataEntity> DmsFolderAnalyzerDataProvider { get; } = new DataProviderBase<DataEntities.DmsFolderAnalyzerDataEntity>();

        public DataProviderBase<DataEntities.DmsCAnalyzerStateDataEntity> DmsCAnalyzerStateDataProvider { get; } = new DataProviderBase<DataEntities.DmsCAnalyzerStateDataEntity>();

        public DataProviderBase<DataEntities.DmsOCRTypeDataEntity> DmsOCRTypeDataProvider { get; } = new DataProviderBase<DataEntities.DmsOCRTypeDataEntity>();

        public DataProviderBase<DataEntities.DmsOCRStrategyDataEntity> DmsOCRStrategyDataProvider { get; } = new DataProviderBase<DataEntities.DmsOCRStrategyDataEntity>();

        public DataProviderBase<DataEntities.DmsOCRTaskDataEntity> DmsOCRTaskDataProvider { get; } = new DataProviderBase<DataEntities.DmsOCRTaskDataEntity>();
    }
}
