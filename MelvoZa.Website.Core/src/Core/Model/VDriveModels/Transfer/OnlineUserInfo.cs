using System;

namespace MelvoZa.Website.Core.Model.VDriveModels.Transfer
{
    /// <summary>
    /// One signed-in session: its token, user, login IP and login time.
    /// </summary>
    public class OnlineUserInfo
    {
        /// <summary>
        ///     会话令牌
        /// </summary>
        public string Token { get; set; }

        /// <summary>
        ///     用户名
        /// </summary>
        public string UserName { get; set; }

        /// <summary>
        ///     登陆ip地址
        /// </summary>
        public string DomainIp { get; set; }

        /// <summary>
        ///     登陆时间
        /// </summary>
        public DateTime LoginTime { get; set; }
    }
}
