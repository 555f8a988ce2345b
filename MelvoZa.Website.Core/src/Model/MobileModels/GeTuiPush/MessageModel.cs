/*
 * Message settings for a push: appkey, offline flag and expiry time, network type and message
 * type.
 */
namespace MelvoZa.Website.Model.MobileModels.GeTuiPush
{
    public class MessageModel
    {
        public string appkey { get; set; }
        public bool is_offline { get; set; }
        public int offline_expire_time { get; set; }
        public int push_network_type { get; set; }
        public string msgtype { get; set; }
    }
}
