namespace MelvoZa.WebApiServer.Helper {
    /// <summary>
    /// 头像缩放类
    /// </summary>
    public class ZoomModel {
        /// <summary>
        /// 初始化头像缩放类
        /// </summary>
        public ZoomModel() {
        }

        /// <summary>
        /// 获取保存缩略图的保存路径
        /// </summary>
        public string SavePath { get; set; }

        /// <summary>
        /// 图片的实际宽度
        /// </summary>
        public double MaxWidth { get; set; }

        /// <summary>
        /// 图片的实际高度
        /// </summary>
        public double MaxHeight { get; set; }

        /// <summary>
        /// 水印文字
        /// </summary>
        public string WatermarkText { get; set; }

        /// <summary>
        /// 水印图片
        /// </summary>
        public string WatermarkImage { get; set; }

    }
}
