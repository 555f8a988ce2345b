namespace MelvoZa.Website.Core.Model.MobileModels
{
    /// <summary>
    /// 图文推送消息实体
    /// </summary>
    public class PicTextMsg
    {
        /// <summary>
        /// 推送用户
        /// </summary>
        public string ToUsers { get; set; }
        /// <summary>
        /// 应用AppId
        /// </summary>
        public string AppID { get; set; }
        /// <summary>
        /// 消息预览
        /// </summary>
        public string Alert { get; set; }
        /// <summary>
        /// 消息框标题
        /// </summary>
        public string Title { get; set; }
        /// <summary>
        /// 消息内容
        /// </summary>
        public string Description { get; set; }
        /// <summary>
        /// 图片地址
        /// </summary>
        public string PicUrl { get; set; }
        /// <summary>
        /// 消息跳转地址
        /// </summary>
        public string MsgUrl { get; set; }
        /// <summary>
        /// 发送者Token
        /// </summary>
        public string Token { get; set; }
    }
}
