namespace MelvoZa.Data
{
    public partial class DataProviderManager
    {
        public DataProviderBase<DataEntities.IwFavoriteChapterDataEntity> IwFavoriteChapterDataProvider { get; } = new DataProviderBase<DataEntities.IwFavoriteChapterDataEntity>();
    }
}
