namespace MelvoZa.Website.Core.Model.VDriveModels.Document
{
    /// <summary>
    /// A favorites category belonging to UserId. FsType uses 1 for file, 2 for match and 3 for
    /// query.
    /// </summary>
    public class FavoriteClassifyInfo
    {
        public int UserId { get; set; }

        /// <summary>
        ///     收藏夹ID
        /// </summary>
        public int FsId { get; set; }

        /// <summary>
        ///     节点预留信息，用于存放查询信息
        /// </summary>
        public string FsData { get; set; }

        /// <summary>
        ///     节点类型，1、文件；2、匹配；3、查询
        /// </summary>
        public int FsType { get; set; }

        /// <summary>
        ///     节点名称
        /// </summary>
        public string FsName { get; set; }
    }
}
