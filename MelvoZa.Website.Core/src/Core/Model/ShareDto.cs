namespace MelvoZa.Website.Core.Model
{
    /// <summary>
    /// 分享字段模型
    /// </summary>
    public class ShareDto
    {
        /// <summary>
        /// 分享给人的userIds
        /// </summary>
        public string userIds { get; set; }

        /// <summary>
        ///  分享的权限
        /// </summary>
        public int Share { get; set; }

        /// <summary>
        /// 分享给部门or所有用户
        /// </summary>
        public string Type { get; set; }
    }
}
