namespace MelvoZa.Data
{
    public partial class DataProviderManager
    {
        public DataProviderBase<DataEntities.DmsFileConvertionReportDataEntity> FileConvertionReportDataProvider { get; } = new DataProviderBase<DataEntities.DmsFileConvertionReportDataEntity>();
    }
}
