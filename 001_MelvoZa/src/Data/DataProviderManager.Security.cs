using MelvoZa.Data.DataEntities;

namespace MelvoZa.Data
{
    public partial class DataProviderManager
    {
        public DataProviderBase<SecCate> SecCateDataProvider { get; } = new DataProviderBase<SecCate>();

        public DataProviderBase<SecPerm> SecPermDataProvider { get; } = new DataProviderBase<SecPerm>();

        public DataProviderBase<SecMember> SecMemberDataProvider { get; } = new DataProviderBase<SecMember>();

        public DataProviderBase<SecEntry> SecEntryDataProvider { get; } = new DataProviderBase<SecEntry>();

        public DataProviderBase<DmsPermCategoryDataEntity> DmsPermCategoryDataProvider { get; } = new DataProviderBase<DmsPermCategoryDataEntity>();

        public DataProviderBase<DmsStringResourceDataEntity> DmsStringResourceDataProvider { get; } = new DataProviderBase<DmsStringResourceDataEntity>();
    }
}
