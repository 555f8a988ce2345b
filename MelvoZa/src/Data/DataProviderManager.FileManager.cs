namespace MelvoZa.Data
{
    public partial class DataProviderManager
    {
        public DataProviderBase<DataEntities.DmsContentExtractDataEntity> DmsContentExtractDataProvider { get; } = new DataProviderBase<DataEntities.DmsContentExtractDataEntity>();

        public DataProviderBase<DataEntities.DmsFileConflictDataEntity> DmsFileConflictDataProvider { get; } = new DataProviderBase<DataEntities.DmsFileConflictDataEntity>();

        public DataProviderBase<DataEntities.DmsFileTemplateDataEntity> DmsFileTemplateDataProvider { get; } = new DataProviderBase<DataEntities.DmsFileTemplateDataEntity>();

        public DataProviderBase<DataEntities.DmsEncryptionDataEntity> DmsEncryptionDataProvider { get; } = new DataProviderBase<DataEntities.DmsEncryptionDataEntity>();

        public DataProviderBase<DataEntities.DmsFileVerGuidDataEntity> DmsFileVerGuidDataProvider { get; } = new DataProviderBase<DataEntities.DmsFileVerGuidDataEntity>();
    }
}
