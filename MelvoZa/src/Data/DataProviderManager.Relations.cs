namespace MelvoZa.Data
{
    /// <summary>
    /// The data providers of the files' relations, relation rules, attachments and tags, and of the members of the knowledge map's nodes.
    /// </summary>
    public partial class DataProviderManager
    {
        public DataProviderBase<DataEntities.DmsFileRelationDataEntity> DmsFileRelationDataProvider { get; } = new DataProviderBase<DataEntities.DmsFileRelationDataEntity>();

        public DataProviderBase<DataEntities.DmsFileRelateRuleDataEntity> DmsFileRelateRuleDataProvider { get; } = new DataProviderBase<DataEntities.DmsFileRelateRuleDataEntity>();

        public DataProviderBase<DataEntities.DmsFileAttachDataEntity> DmsFileAttachDataProvider { get; } = new DataProviderBase<DataEntities.DmsFileAttachDataEntity>();

        public DataProviderBase<DataEntities.DmsObjTagDataEntity> DmsObjTagDataProvider { get; } = new DataProviderBase<DataEntities.DmsObjTagDataEntity>();

        public DataProviderBase<DataEntities.DmsMapNodeMemberDataEntity> DmsMapNodeMemberDataProvider { get; } = new DataProviderBase<DataEntities.DmsMapNodeMemberDataEntity>();
    }
}
