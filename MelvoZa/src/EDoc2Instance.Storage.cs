using MelvoZa.Services;

namespace MelvoZa
{
    /// <summary>
    /// The managements of shared stored files and of union sync, made on first use.
    /// </summary>
    public partial class EDoc2Instance
    {
        private ISingleInstanceFileStatisticsManagement singleInstanceFileStatisticsManagement;
        private IUnionSyncManagement unionSyncManagement;

        public ISingleInstanceFileStatisticsManagement SingleInstanceFileStatisticsManagement
        {
            get { return singleInstanceFileStatisticsManagement ?? (singleInstanceFileStatisticsManagement = Create<SingleInstanceFileStatisticsManagement>()); }
        }

        public IUnionSyncManagement UnionSyncManagement
        {
            get { return unionSyncManagement ?? (unionSyncManagement = Create<UnionSyncManagement>()); }
        }
    }
}
