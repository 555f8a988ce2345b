using MelvoZa.Dto.Org;

namespace MelvoZa.Website.Core.Model.MobileModels
{
    /// <summary>
    /// Ties a signed-in user to one mobile device so push messages can reach it.
    /// </summary>
    public class DeviceInfo
    {
        /// <summary>
        /// 登录用户信息
        /// </summary>
        public UserInfo UserInfo { get; set; }
        /// <summary>
        /// 设备id
        /// </summary>
        public string DeviceId { get; set; }
        /// <summary>
        /// 设备类型1为IOS，2为Android
        /// </summary>
        public int DeviceType { get; set; }
    }
}
