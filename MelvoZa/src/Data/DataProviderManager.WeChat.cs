namespace MelvoZa.Data
{
    public partial class DataProviderManager
    {
        public DataProviderBase<DataEntities.DmsWeChatAssociatedDataEntity> DmsWeChatAssociatedDataProvider { get; } = new DataProviderBase<DataEntities.DmsWeChatAssociatedDataEntity>();
    }
}
