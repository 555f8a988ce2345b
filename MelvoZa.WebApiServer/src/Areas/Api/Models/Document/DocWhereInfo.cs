namespace MelvoZa.WebApiServer.Areas.Api.Models.Document
{
    /// <summary>
    /// Paging and file-type filter for document lists; Index and Size select the window returned.
    /// </summary>
    public class DocWhereInfo
    {
        /// <summary>
        /// 截止索引位置
        /// </summary>
        public int Index { get; set; }

        /// <summary>
        /// 获取长度
        /// </summary>
        public int Size { get; set; }

        /// <summary>
        /// 只显示的文档类型
        /// </summary>
        public string OnlyShowFileType { get; set; }

        /// <summary>
        /// 不显示的文档类型
        /// </summary>
        public string NoneShowFileType { get; set; }
    }
}
