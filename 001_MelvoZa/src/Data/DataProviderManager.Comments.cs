namespace MelvoZa.Data
{
    public partial class DataProviderManager
    {
        public DataProviderBase<DataEntities.DmsCommentDataEntity> DmsCommentDataProvider { get; } = new DataProviderBase<DataEntities.DmsCommentDataEntity>();

        public DataProviderBase<DataEntities.DmsGradeDataEntity> DmsGradeDataProvider { get; } = new DataProviderBase<DataEntities.DmsGradeDataEntity>();

        public DataProviderBase<DataEntities.DmsOfflinePermDataEntity> DmsOfflinePermDataProvider { get; } = new DataProviderBase<DataEntities.DmsOfflinePermDataEntity>();
    }
}
