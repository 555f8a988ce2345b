namespace MelvoZa.Data
{
    public partial class DataProviderManager
    {
        public DataProviderBase<DataEntities.DmsThumbnailTaskDataEntity> ThumbnailTaskDataProvider { get; } = new DataProviderBase<DataEntities.DmsThumbnailTaskDataEntity>();
    }
}
