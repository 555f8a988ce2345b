namespace MelvoZa.Website.Core.Model.VDriveModels.Document
{
    /// <summary>
    /// One node inside a favorites category; FsId names the category it belongs to.
    /// </summary>
    public class FavoriteNodeInfo
    {
        /// <summary>
        ///     节点类型，1、文件；2、匹配；3、查询
        /// </summary>
        public int FvType { get; set; }

        /// <summary>
        ///     节点ID
        /// </summary>
        public int FvId { get; set; }

        public int FsId { get; set; }

        /// <summary>
        ///     数据作废
        /// </summary>
        public string FvData { get; set; }

        public string FvName { get; set; }

        /// <summary>
        ///     文件或文件夹信息
        /// </summary>
        public DocumentInfo DocumentInfo { get; set; }
    }
}
