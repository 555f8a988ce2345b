namespace MelvoZa.Website.Core.Model
{
    public class SecurityCount
    {
        /// <summary>
        /// 密级Id
        /// </summary>
        public int SecurityId { get; set; }
        /// <summary>
        /// 密级名称
        /// </summary>
        public string SecurityName { get; set; }
        /// <summary>
        /// 数量
        /// </summary>
        public int Count { get; set; }
    }
}
