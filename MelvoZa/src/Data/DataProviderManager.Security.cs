using MelvoZa.Data.DataEntities;

namespace MelvoZa.Data
{
    public partial class DataProviderManager
    {
        public DataProviderBase<SecCate> SecCateDataProvider { get; } = new DataProviderBase<SecCate>();

        public DataProviderBase<SecPerm> SecPermDataProvider { get; } = new DataProviderBase<SecPerm>();

        public DataProviderBase<SecMember> SecMemberDataProvider { get; } = new DataProviderBase<SecMember>();

        public DataProviderBase<DmsDocPermissionTypeDataEntity> DmsDocPermissionTypeDataProvider { get; } = new DataProviderBase<DmsDocPermissionTypeDataEntity>();

        public DataProviderBase<DmsPermCategoryDataEntity> DmsPermCategoryDataProvider { get; } = new DataProviderBase<DmsPermCategoryDataEntity>();

        public DataProviderBase<DmsFolderQyStrategyDataEntity> DmsFolderQyStrategyDataProvider { get; } = new DataProviderBase<DmsFolderQyStrategyDataEntity>();

        public DataProviderBase<DmsQyConditionDataEntity> DmsQyConditionDataProvider { get; } = new DataProviderBase<DmsQyConditionDataEntity>();

        public DataProviderBase<DmsStringResourceDataEntity> DmsStringResourceDataProvider { get; } = new DataProviderBase<DmsStringResourceDataEntity>();
    }
}
