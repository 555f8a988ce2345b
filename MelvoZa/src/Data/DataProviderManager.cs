namespace MelvoZa.Data
{
    /// <summary>
    /// The data providers of the document instance, one per entity.
    /// </summary>
    public partial class DataProviderManager
    {
        public DataProviderBase<DataEntities.RegionDataEntity> RegionDataProvider { get; } = new DataProviderBase<DataEntities.RegionDataEntity>();

        public DataProviderBase<DataEntities.RegionStorageDataEntity> RegionStorageDataProvider { get; } = new DataProviderBase<DataEntities.RegionStorageDataEntity>();

        public DataProviderBase<DataEntities.DmsFileVerDataEntity> DmsFileVerDataProvider { get; } = new DataProviderBase<DataEntities.DmsFileVerDataEntity>();

        public DataProviderBase<DataEntities.DmsFileDataEntity> DmsFileDataProvider { get; } = new DataProviderBase<DataEntities.DmsFileDataEntity>();

        public DataProviderBase<DataEntities.DmsFileTagDataEntity> DmsFileTagDataProvider { get; } = new DataProviderBase<DataEntities.DmsFileTagDataEntity>();

        public DataProviderBase<DataEntities.DmsVersionStrategyDataEntity> DmsVersionStrategyDataProvider { get; } = new DataProviderBase<DataEntities.DmsVersionStrategyDataEntity>();

        public DataProviderBase<DataEntities.UserModel> UserDataProvider { get; } = new DataProviderBase<DataEntities.UserModel>();

        public DataProviderBase<DataEntities.DepartmentModel> DepartmentDataProvider { get; } = new DataProviderBase<DataEntities.DepartmentModel>();

        public DataProviderBase<DataEntities.PositionModel> PositionDataProvider { get; } = new DataProviderBase<DataEntities.PositionModel>();

        public DataProviderBase<DataEntities.GroupModel> GroupDataProvider { get; } = new DataProviderBase<DataEntities.GroupModel>();

        public DataProviderBase<DataEntities.GroupMemberModel> GroupMemberDataProvider { get; } = new DataProviderBase<DataEntities.GroupMemberModel>();

        public DataProviderBase<DataEntities.UserPositionModel> UserPositionDataProvider { get; } = new DataProviderBase<DataEntities.UserPositionModel>();

        public DataProviderBase<DataEntities.LeaderPositionModel> LeaderPositionDataProvider { get; } = new DataProviderBase<DataEntities.LeaderPositionModel>();

        public DataProviderBase<DataEntities.OrgMetadataModel> OrgMetadataDataProvider { get; } = new DataProviderBase<DataEntities.OrgMetadataModel>();

        public DataProviderBase<DataEntities.SignedInUserModel> SignedInUserDataProvider { get; } = new DataProviderBase<DataEntities.SignedInUserModel>();

        public DataProviderBase<DataEntities.MemberFunctionModel> MemberFunctionDataProvider { get; } = new DataProviderBase<DataEntities.MemberFunctionModel>();

        public DataProviderBase<DataEntities.DmsInstanceCfgDataEntity> DmsInstanceCfgDataProvider { get; } = new DataProviderBase<DataEntities.DmsInstanceCfgDataEntity>();

        public DataProviderBase<DataEntities.DmsFolderDataEntity> DmsFolderDataProvider { get; } = new DataProviderBase<DataEntities.DmsFolderDataEntity>();

        public DataProviderBase<DataEntities.DmsFileTypeDataEntity> DmsFileTypeDataProvider { get; } = new DataProviderBase<DataEntities.DmsFileTypeDataEntity>();

        public DataProviderBase<DataEntities.DmsIconTypeDataEntity> DmsIconTypeDataProvider { get; } = new DataProviderBase<DataEntities.DmsIconTypeDataEntity>();

        public DataProviderBase<DataEntities.DmsLanguageDataEntity> DmsLanguageDataProvider { get; } = new DataProviderBase<DataEntities.DmsLanguageDataEntity>();

        public DataProviderBase<DataEntities.PreviewSettingDataEntity> PreviewSettingDataProvider { get; } = new DataProviderBase<DataEntities.PreviewSettingDataEntity>();

        public DataProviderBase<DataEntities.DmsShortcutDataEntity> DmsShortcutDataProvider { get; } = new DataProviderBase<DataEntities.DmsShortcutDataEntity>();

        public DataProviderBase<DataEntities.LogLoginDataEntity> LogLoginDataProvider { get; } = new DataProviderBase<DataEntities.LogLoginDataEntity>();

        public DataProviderBase<DataEntities.LogOperationDataEntity> LogOperationDataProvider { get; } = new DataProviderBase<DataEntities.LogOperationDataEntity>();

        public DataProviderBase<DataEntities.LogManagerOptDescDataEntity> LogManagerOptDescDataProvider { get; } = new DataProviderBase<DataEntities.LogManagerOptDescDataEntity>();

        public DataProviderBase<DataEntities.DmsRightSidePanelDataEntity> DmsRightSidePanelDataProvider { get; } = new DataProviderBase<DataEntities.DmsRightSidePanelDataEntity>();
    }
}
