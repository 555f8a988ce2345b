namespace MelvoZa.Data
{
    public partial class DataProviderManager
    {
        public DataProviders.DmsDocPermissionDataProvider DmsDocPermissionDataProvider { get; } = new DataProviders.DmsDocPermissionDataProvider();

        public DataProviderBase<DataEntities.DmsReportDataEntity> DmsReportDataProvider { get; } = new DataProviderBase<DataEntities.DmsReportDataEntity>();
    }
}
