namespace MelvoZa.Data
{
    public partial class DataProviderManager
    {
        public DataProviderBase<DataEntities.DmsTemplateDataEntity> DmsTemplateDataProvider { get; } = new DataProviderBase<DataEntities.DmsTemplateDataEntity>();
    }
}
