namespace MelvoZa.Website.Core.Model.VDriveModels.Document
{
    /// <summary>
    /// 导航菜单显示
    /// </summary>
    public class Navigation
    {
        /// <summary>
        ///  0文档首页、1知识导航、2归档管理、3借阅管理、4我的分享、5我的下载、6回收站、7文档示意图、8水印管理、9消息中心
        /// </summary>
        public int id { get; set; }
        /// <summary>
        /// 显示 true显示
        /// </summary>
        public bool nav { get; set; }

        /// <summary>
        /// Module key for this menu entry, carried beside the numeric id.
        /// </summary>
        public string moduleId { get; set; }
    }
}
