namespace MelvoZa.Data
{
    public partial class DataProviderManager
    {
        public DataProviderBase<DataEntities.ArchiveRecordDataEntity> ArchiveRecordDataProvider { get; } = new DataProviderBase<DataEntities.ArchiveRecordDataEntity>();
    }
}
