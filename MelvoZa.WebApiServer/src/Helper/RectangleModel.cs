namespace MelvoZa.WebApiServer.Helper
{
    /// <summary>
    /// 矩形类
    /// </summary>
    public class RectangleModel
    {
        /// <summary>
        /// 矩形左上角的x坐标映射点
        /// </summary>
        public double X { get; set; }

        /// <summary>
        /// 矩形左上角的y坐标映射点
        /// </summary>
        public double Y { get; set; }

        /// <summary>
        /// 矩形宽度
        /// </summary>
        public double Width { get; set; }


        /// <summary>
        /// 矩形高度
        /// </summary>
        public double Height { get; set; }
    }
}
