namespace MelvoZa.Website.Model.MobileModels
{
    /// <summary>
    /// 文档列表的视图与分页设置（移动端）
    /// </summary>
    public class DocListSettingsModel
    {
        public int DocViewId { get; set; }
        public int PageNum { get; set; }
        public int PageSize { get; set; }
        public int TotalCount { get; set; }
        public string ViewMode { get; set; }
    }
}
