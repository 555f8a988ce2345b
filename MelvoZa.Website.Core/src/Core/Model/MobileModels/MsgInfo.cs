namespace MelvoZa.Website.Core.Model.MobileModels
{
    /// <summary>
    /// 消息中心记录信息
    /// </summary>
    public class MsgInfo
    {
        /// <summary>
        /// 消息记录Id
        /// </summary>
        public string Id { get; set; }
        /// <summary>
        /// 推送记录用户Id
        /// </summary>
        public int ToUserId { get; set; }

        /// <summary>
        /// 应用AppId
        /// </summary>
        public string AppID { get; set; }

        /// <summary>
        /// 消息预览
        /// </summary>
        public string MsgAlert { get; set; }

        /// <summary>
        /// 显示""消息方式 1-弹窗，…
        /// </summary>
        public string ShowType { get; set; }

        /// <summary>
        /// 消息内容
        /// </summary>
        public string MsgContent { get; set; }

        /// <summary>
        /// 为0的时候不需要跳转 ，为1的时候需要跳转
        /// </summary>
        public string PageUrl { get; set; }

        /// <summary>
        /// 是否已被清除
        /// </summary>
        public bool IsRemove { get; set; }

        /// <summary>
        /// 发送消息时间
        /// </summary>
        public string CreateDate { get; set; }
    }
}
