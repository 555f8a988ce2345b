namespace MelvoZa.Data
{
    public partial class DataProviderManager
    {
        public DataProviderBase<DataEntities.DmsCommentDataEntity> DmsCommentDataProvider { get; } = new DataProviderBase<DataEntities.DmsCommentDataEntity>();

        public DataProviderBase<DataEntities.DmsGradeDataEntity> DmsGradeDataProvider { get; } = new DataProviderBase<DataEntities.DmsGradeDataEntity>();

        public DataProviderBase<DataEntities.DmsOfflinePermDataEntity> DmsOfflinePermDataProvider { get; } = new DataProviderBase<DataEntities.DmsOfflinePermDataEntity>();

        public DataProviderBase<DataEntities.DmsPublishDataEntity> DmsPublishDataProvider { get; } = new DataProviderBase<DataEntities.DmsPublishDataEntity>();

        public DataProviderBase<DataEntities.DmsPublishFileDataEntity> DmsPublishFileDataProvider { get; } = new DataProviderBase<DataEntities.DmsPublishFileDataEntity>();

        public DataProviderBase<DataEntities.DmsFolderMiniPublishDataEntity> DmsFolderMiniPublishDataProvider { get; } = new DataProviderBase<DataEntities.DmsFolderMiniPublishDataEntity>();

        public DataProviderBase<DataEntities.DmsAnnotationDataEntity> DmsAnnotationDataProvider { get; } = new DataProviderBase<DataEntities.DmsAnnotationDataEntity>();

        public DataProviderBase<DataEntities.DmsPermissionTemplatePermDataEntity> DmsPermissionTemplatePermDataProvider { get; } = new DataProviderBase<DataEntities.DmsPermissionTemplatePermDataEntity>();
    }
}
