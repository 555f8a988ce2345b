namespace MelvoZa.Data
{
    public partial class DataProviderManager
    {
        public DataProviderBase<DataEntities.FunctionModel> FunctionDataProvider { get; } = new DataProviderBase<DataEntities.FunctionModel>();

        public DataProviderBase<DataEntities.OrgPermissionModel> OrgPermissionDataProvider { get; } = new DataProviderBase<DataEntities.OrgPermissionModel>();

        public DataProviderBase<DataEntities.DmsNavIconTypeDataEntity> DmsNavIconTypeDataProvider { get; } = new DataProviderBase<DataEntities.DmsNavIconTypeDataEntity>();
    }
}
