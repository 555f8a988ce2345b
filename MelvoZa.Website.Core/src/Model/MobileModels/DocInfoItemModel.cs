namespace MelvoZa.Website.Model.MobileModels
{
    /// <summary>
    /// 文档列表的一列（移动端）
    /// </summary>
    public class DocInfoItemModel
    {
        public string DataType { get; set; }
        public string Name { get; set; }
        public string Remark { get; set; }
        public string Title { get; set; }
    }
}
