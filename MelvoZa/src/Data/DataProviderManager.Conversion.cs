namespace MelvoZa.Data
{
    public partial class DataProviderManager
    {
        public DataProviderBase<DataEntities.DmsFileConversionDataEntity> FileConversionDataProvider { get; } = new DataProviderBase<DataEntities.DmsFileConversionDataEntity>();
    }
}
