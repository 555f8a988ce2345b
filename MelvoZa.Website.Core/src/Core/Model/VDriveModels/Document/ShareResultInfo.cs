using System.Collections.Generic;
namespace MelvoZa.Website.Core.Model.VDriveModels.Document
{
    /// <summary>
    /// One page of shares; TotalCount counts all shares, not just those in Edoc2ShareList.
    /// </summary>
    public class ShareResultInfo:ResultInfo
    {
        /// <summary>
        /// 文件分享总条数
        /// </summary>
        public int TotalCount { get; set; }
        /// <summary>
        /// 当前页码
        /// </summary>
        public int PageIndex { get; set; }
        /// <summary>
        /// 文件分享集合
        /// </summary>
        public List<EDoc2ShareInfo> Edoc2ShareList { get; set; }
    }
}
