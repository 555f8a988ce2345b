namespace MelvoZa.Data
{
    /// <summary>
    /// The data providers of what the organisation keeps beside its members: user pictures, multi-client
    /// controls, client log dumps and integrated applications.
    /// </summary>
    public partial class DataProviderManager
    {
        public DataProviderBase<DataEntities.UserFaceModel> UserFaceDataProvider { get; } = new DataProviderBase<DataEntities.UserFaceModel>();

        public DataProviderBase<DataEntities.MulticontrolModel> MulticontrolDataProvider { get; } = new DataProviderBase<DataEntities.MulticontrolModel>();

        public DataProviderBase<DataEntities.LogDumpModel> LogDumpDataProvider { get; } = new DataProviderBase<DataEntities.LogDumpModel>();

        public DataProviderBase<DataEntities.AppintegrationModel> AppintegrationDataProvider { get; } = new DataProviderBase<DataEntities.AppintegrationModel>();

        public DataProviderBase<DataEntities.GridViewDataEntity> GridViewDataProvider { get; } = new DataProviderBase<DataEntities.GridViewDataEntity>();
    }
}
