using System.Collections.Generic;
using MelvoZa.Common;
using MelvoZa.FDFS;
using MelvoZa.FileStatistics;

namespace MelvoZa.Services
{
    /// <summary>
    /// Stored files that several versions share (single-instance storage).
    /// </summary>
    public interface ISingleInstanceFileStatisticsManagement
    {
        int MultipleReferencedFileEntityList(string token, FileStatisticsParameter parameter, out List<EDoc2FileEntityInfo> dataList);
    }

    public class SingleInstanceFileStatisticsManagement : EDoc2ServiceBase, ISingleInstanceFileStatisticsManagement, IBaseManagement
    {
        /// <summary>
        /// None: each version's data is a stored file of its own ("files/&lt;fileVerId&gt;"), so no stored file is shared.
        /// </summary>
        public int MultipleReferencedFileEntityList(string token, FileStatisticsParameter parameter, out List<EDoc2FileEntityInfo> dataList)
        {
            dataList = new List<EDoc2FileEntityInfo>();
            return (int)EDocErrorCode.Success;
        }
    }
}
