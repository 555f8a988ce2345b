namespace MelvoZa.Website.Core.Model
{
    /// <summary>
    /// 日志归档模型
    /// </summary>
    public class LogArchiveConfigModel
    {
        /// <summary>
        /// 是否开启归档
        /// </summary>
        public bool IsEnable { get; set; }

        /// <summary>
        /// 数据多少天后归档
        /// </summary>
        public int ArchiveDays { get; set; }

        /// <summary>
        /// 多少天执行一次归档
        /// </summary>
        public int ArchiveCycle { get; set; }
    }
}
