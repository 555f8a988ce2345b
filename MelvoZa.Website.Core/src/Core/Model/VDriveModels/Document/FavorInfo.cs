namespace MelvoZa.Website.Core.Model.VDriveModels.Document
{
    /// <summary>
    ///     收藏夹节点
    /// </summary>
    public class FavorInfo
    {
        /// <summary>
        /// 是否已经删除
        /// </summary>
        public bool IsDeleted { get; set; }
        /// <summary>
        ///     节点ID
        /// </summary>
        public int FvId { get; set; }

        /// <summary>
        ///     节点名称
        /// </summary>
        public string FvName { get; set; }

        /// <summary>
        ///     节点类型，1、文件；2、匹配；3、查询
        /// </summary>
        public string FvType { get; set; }

        /// <summary>
        ///     数据
        /// </summary>
        public string FvData { get; set; }

        /// <summary>
        ///     节点父Id
        /// </summary>
        public int FvParentId { get; set; }

        /// <summary>
        ///     文件或文件夹信息
        /// </summary>
        public DocumentInfo DocumentInfo { get; set; }
    }
}
