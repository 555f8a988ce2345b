namespace MelvoZa.Data
{
    /// <summary>
    /// The data providers of what the organisation keeps beside its members: user pictures, multi-client
    /// controls, client log dumps, integrated applications and the users' sign-ins counted by period.
    /// </summary>
    public partial class DataProviderManager
    {
        public DataProviderBase<DataEntities.UserFaceModel> UserFaceDataProvider { get; } = new DataProviderBase<DataEntities.UserFaceModel>();

        public DataProviderBase<DataEntities.MulticontrolModel> MulticontrolDataProvider { get; } = new DataProviderBase<DataEntities.MulticontrolModel>();

        public DataProviderBase<DataEntities.LogDumpModel> LogDumpDataProvider { get; } = new DataProviderBase<DataEntities.LogDumpModel>();

        public DataProviderBase<DataEntities.AppintegrationModel> AppintegrationDataProvider { get; } = new DataProviderBase<DataEntities.AppintegrationModel>();

        public DataProviderBase<DataEntities.LoginStatisticsModel> LoginStatisticsDataProvider { get; } = new DataProviderBase<DataEntities.LoginStatisticsModel>();

        public DataProviderBase<DataEntities.GridViewDataEntity> GridViewDataProvider { get; } = new DataProviderBase<DataEntities.GridViewDataEntity>();
    }
}
