using System.Collections.Generic;

namespace MelvoZa.Website.Core.Model.VDriveModels.Document
{
    /// <summary>
    /// One page of documents. Total counts all matches, and DiffTime is the point to use for a
    /// later incremental update.
    /// </summary>
    public class DocPagerResultInfo : ResultInfo
    {
        /// <summary>
        ///     总数
        /// </summary>
        public int Total { set; get; }

        /// <summary>
        ///     页码
        /// </summary>
        public int PageIndex { set; get; }

        /// <summary>
        ///     文档列表
        /// </summary>
        public List<DocumentInfo> DocumentList { set; get; }
        
        /// <summary>
        /// 差量更新时间
        /// </summary>
        public string DiffTime { set; get; }
    }
}
