namespace MelvoZa.Data
{
    public partial class DataProviderManager
    {
        public DataProviderBase<DataEntities.DmsFolderWatermarkDataEntity> DmsFolderWatermarkDataProvider { get; } = new DataProviderBase<DataEntities.DmsFolderWatermarkDataEntity>();
    }
}
