using MelvoZa.Services;

namespace MelvoZa
{
    /// <summary>
    /// The management of shared stored files, made on first use.
    /// </summary>
    public partial class EDoc2Instance
    {
        private ISingleInstanceFileStatisticsManagement singleInstanceFileStatisticsManagement;

        public ISingleInstanceFileStatisticsManagement SingleInstanceFileStatisticsManagement
        {
            get { return singleInstanceFileStatisticsManagement ?? (singleInstanceFileStatisticsManagement = Create<SingleInstanceFileStatisticsManagement>()); }
        }
    }
}
