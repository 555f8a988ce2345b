namespace MelvoZa.Data
{
    /// <summary>
    /// The data providers of metadata.
    /// </summary>
    public partial class DataProviderManager
    {
        public DataProviderBase<DataEntities.DmsMetaTypeDataEntity> DmsMetaTypeDataProvider { get; } = new DataProviderBase<DataEntities.DmsMetaTypeDataEntity>();

        public DataProviderBase<DataEntities.DmsMetaAttrDataEntity> DmsMetaAttrDataProvider { get; } = new DataProviderBase<DataEntities.DmsMetaAttrDataEntity>();

        public DataProviderBase<DataEntities.DmsMetaObjTypeDataEntity> DmsMetaObjTypeDataProvider { get; } = new DataProviderBase<DataEntities.DmsMetaObjTypeDataEntity>();

        public DataProviderBase<DataEntities.DmsMetaValueDataEntity> DmsMetaValueDataProvider { get; } = new DataProviderBase<DataEntities.DmsMetaValueDataEntity>();

        public DataProviderBase<DataEntities.DmsMetaPermDataEntity> DmsMetaPermDataProvider { get; } = new DataProviderBase<DataEntities.DmsMetaPermDataEntity>();

        public DataProviderBase<DataEntities.DmsEntityMetaMapDataEntity> DmsEntityMetaMapDataProvider { get; } = new DataProviderBase<DataEntities.DmsEntityMetaMapDataEntity>();

        public DataProviderBase<DataEntities.DmsMetaSearchDataEntity> DmsMetaSearchDataProvider { get; } = new DataProviderBase<DataEntities.DmsMetaSearchDataEntity>();
    }
}
