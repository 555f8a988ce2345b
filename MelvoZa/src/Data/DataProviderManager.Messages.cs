namespace MelvoZa.Data
{
    public partial class DataProviderManager
    {
        public DataProviderBase<DataEntities.DmsFavoriteDataEntity> DmsFavoriteDataProvider { get; } = new DataProviderBase<DataEntities.DmsFavoriteDataEntity>();

        public DataProviderBase<DataEntities.DmsFavoriteClassifyDataEntity> DmsFavoriteClassifyDataProvider { get; } = new DataProviderBase<DataEntities.DmsFavoriteClassifyDataEntity>();

        public DataProviderBase<DataEntities.DmsUserOperationCountDataEntity> DmsUserOperationCountDataProvider { get; } = new DataProviderBase<DataEntities.DmsUserOperationCountDataEntity>();

        public DataProviderBase<DataEntities.DmsDocViewDataEntity> DmsDocViewDataProvider { get; } = new DataProviderBase<DataEntities.DmsDocViewDataEntity>();

        public DataProviderBase<DataEntities.DmsShareDataEntity> DmsShareDataProvider { get; } = new DataProviderBase<DataEntities.DmsShareDataEntity>();

        public DataProviderBase<DataEntities.DmsShareDocDataEntity> DmsShareDocDataProvider { get; } = new DataProviderBase<DataEntities.DmsShareDocDataEntity>();

        public DataProviderBase<DataEntities.DmsShareMemberDataEntity> DmsShareMemberDataProvider { get; } = new DataProviderBase<DataEntities.DmsShareMemberDataEntity>();

        public DmsMessageDataProvider DmsMessageDataProvider { get; } = new DmsMessageDataProvider();

        public DataProviderBase<DataEntities.DmsAnnouncementDataEntity> DmsAnnouncementDataProvider { get; } = new DataProviderBase<DataEntities.DmsAnnouncementDataEntity>();

        public DataProviderBase<DataEntities.DmsFolderSubscriptionDataEntity> DmsFolderSubscriptionDataProvider { get; } = new DataProviderBase<DataEntities.DmsFolderSubscriptionDataEntity>();

        public DataProviderBase<DataEntities.DmsFolderSubscriptionMemberDataEntity> DmsFolderSubscriptionMemberDataProvider { get; } = new DataProviderBase<DataEntities.DmsFolderSubscriptionMemberDataEntity>();

        public DataProviderBase<DataEntities.DmsSendMessageDataEntity> DmsSendMessageDataProvider { get; } = new DataProviderBase<DataEntities.DmsSendMessageDataEntity>();

        public DataProviderBase<DataEntities.DmsInceptMessageDataEntity> DmsInceptMessageDataProvider { get; } = new DataProviderBase<DataEntities.DmsInceptMessageDataEntity>();

        public DataProviderBase<DataEntities.DmsMessageAttachDataEntity> DmsMessageAttachDataProvider { get; } = new DataProviderBase<DataEntities.DmsMessageAttachDataEntity>();

        public DataProviderBase<DataEntities.DmsSendFileMailDataEntity> DmsSendFileMailDataProvider { get; } = new DataProviderBase<DataEntities.DmsSendFileMailDataEntity>();

        public DataProviderBase<DataEntities.DmsSendFileAttachmentDataEntity> DmsSendFileAttachmentDataProvider { get; } = new DataProviderBase<DataEntities.DmsSendFileAttachmentDataEntity>();
    }
}
