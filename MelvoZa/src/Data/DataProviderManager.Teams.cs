namespace MelvoZa.Data
{
    public partial class DataProviderManager
    {
        public DataProviderBase<DataEntities.DmsTeamDataEntity> DmsTeamDataProvider { get; } = new DataProviderBase<DataEntities.DmsTeamDataEntity>();

        public DataProviderBase<DataEntities.DmsTeamUserDataEntity> DmsTeamUserDataProvider { get; } = new DataProviderBase<DataEntities.DmsTeamUserDataEntity>();
    }
}
