namespace MelvoZa.Data
{
    public partial class DataProviderManager
    {
        public DataProviderBase<DataEntities.DmsPermissionEntryDataEntity> DmsPermissionEntryDataProvider { get; } = new DataProviderBase<DataEntities.DmsPermissionEntryDataEntity>();
    }
}
