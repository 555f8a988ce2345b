using System.Collections.Generic;

namespace MelvoZa.Website.Core.Model.VDriveModels.Document
{
    /// <summary>
    /// One page of favorites together with the overall total count.
    /// </summary>
    public class FavorResultInfo : ResultInfo
    {
        /// <summary>
        ///     页码
        /// </summary>
        public int PageIndex { get; set; }

        /// <summary>
        ///     总数
        /// </summary>
        public int TotalCount { get; set; }

        /// <summary>
        ///     收藏夹信息
        /// </summary>
        public List<FavorInfo> FavorInfoList { get; set; }
    }
}
