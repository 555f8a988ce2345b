namespace MelvoZa.Website.Core.Model.MobileModels
{
    /// <summary>
    /// 连锁服务
    /// </summary>
    public class ChainObj
    {
        /// <summary>
        /// 连锁文件ID(连锁服务)
        /// </summary>
        public string opfile { get; set; }
        /// <summary>
        /// 接受人ID(连锁服务)
        /// </summary>
        public string recipient { get; set; }
        /// <summary>
        /// 理由(连锁.取消分享.删除文档文件流程)
        /// </summary>
        public string message { get; set; }
    }
}
