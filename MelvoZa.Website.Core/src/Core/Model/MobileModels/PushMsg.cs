namespace MelvoZa.Website.Core.Model.MobileModels
{
    /// <summary>
    /// 消息推送数据实体
    /// </summary>
    public class PushMsg
    {
        /// <summary>
        /// 推送用户Id
        /// </summary>
        public int ToUserId { get; set; }
        /// <summary>
        /// 应用AppId
        /// </summary>
        public string AppID { get; set; }
        /// <summary>
        /// 消息预览
        /// </summary>
        public string Alert { get; set; }
        /// <summary>
        /// 消息方式,目前支持 1-弹窗,后续待扩展,0-""
        /// </summary>
        public string ShowType { get; set; }
        /// <summary>
        /// 消息体
        /// </summary>
        public object Data { get; set; }
        /// <summary>
        /// 为0的时候不需要跳转 ，为1的时候需要跳转
        /// </summary>
        public string PageUrl { get; set; }

        /// <summary>
        /// 发送时间
        /// </summary>
        public string CreateDate { get; set; }
    }
}
