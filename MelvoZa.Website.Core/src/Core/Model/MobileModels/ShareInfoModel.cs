using System;

namespace MelvoZa.Website.Core.Model.MobileModels
{
    /// <summary>
    /// One share as listed in the app. ShareCount is how many documents it covers, and
    /// FirstDocModel holds only the first of them.
    /// </summary>
    public class ShareInfoModel
    {
        /// <summary>
        /// 文件分享ID
        /// </summary>
        public int ShareId { get; set; }
        /// <summary>
        /// 用户ID
        /// </summary>
        public int UserId { get; set; }
        /// <summary>
        /// 分享出去的文件名称
        /// </summary>
        public string ShareName { get; set; }
        /// <summary>
        /// 分享时间
        /// </summary>
        public DateTime ShareTime { get; set; }
        /// <summary>
        /// 分享开始时间
        /// </summary>
        public DateTime ShareBeginTime { get; set; }
        /// <summary>
        /// 分享结束时间
        /// </summary>
        public DateTime ShareEndTime { get; set; }
        /// <summary>
        /// 文件权限
        /// </summary>
        public int SharePermission { get; set; }
        /// <summary>
        /// 分享者名字
        /// </summary>
        public string ShareUserName { get; set; }
        /// <summary>
        /// 分享数量
        /// </summary>
        public int ShareCount { get; set; }
        /// <summary>
        /// Interval text that goes with ShareTime, in the same way CreateInterval goes with
        /// CreateTime on ItemModel.
        /// </summary>
        public string ShareTimeInterval { get; set; }
        /// <summary>
        /// 第一个分享文件实体
        /// </summary>
        public ItemModel FirstDocModel { get; set; }
    }
}
