namespace MelvoZa.Website.Core.Model.VDriveModels.Document
{
    /// <summary>
    /// Request arguments for a paged folder listing.
    /// </summary>
    public class DocPagerArgsInfo
    {
        /// <summary>
        ///     token
        /// </summary>
        public string Token { get; set; }

        /// <summary>
        ///     文件夹Id
        /// </summary>
        public int FolderId { get; set; }

        /// <summary>
        ///     页码
        /// </summary>
        public int PageIndex { get; set; }

        /// <summary>
        ///     页大小
        /// </summary>
        public int PageSize { get; set; }

        /// <summary>
        ///     排序方式
        /// </summary>
        public string SortBy { get; set; }

        /// <summary>
        ///     是否倒排序
        /// </summary>
        public bool IsDesc { get; set; }

        /// <summary>
        ///     不计算权限
        /// </summary>
        public bool NoCalcPerm { get; set; }
    }
}
