// Stand-in for the Apple push (APNs) client: Apple's push service, and the certificate it asks for, can't be had here,
// so the sender reaches no device; it keeps what it was handed (Sent) and reports no device as failed.
using System.Collections.Generic;

namespace MelvoZa.Package.Config
{
    /// <summary>
    /// An iOS notification: the device token, the alert, the badge, the sound and custom values.
    /// </summary>
    public class NotificationPayload
    {
        public NotificationPayload(string deviceToken, string alert, int badge, string sound)
        {
            DeviceToken = deviceToken;
            Alert = alert;
            Badge = badge;
            Sound = sound;
        }

        public string DeviceToken { get; }

        public string Alert { get; }

        public int Badge { get; }

        public string Sound { get; }

        public Dictionary<string, object[]> CustomItems { get; } = new Dictionary<string, object[]>();

        public void AddCustom(string key, params object[] values)
        {
            CustomItems[key] = values;
        }
    }

    /// <summary>
    /// Sends iOS notifications with the certificate (p12 file and password), to the sandbox or the production service.
    /// </summary>
    public class IosPushManage
    {
        public IosPushManage(bool useSandBox, string p12File, string p12Password)
        {
            UseSandBox = useSandBox;
        }

        public bool UseSandBox { get; }

        public List<NotificationPayload> Sent { get; } = new List<NotificationPayload>();

        /// <summary>
        /// Sends the notifications; the device tokens that failed (none: no device is reached).
        /// </summary>
        public List<string> PushMessageToList(List<NotificationPayload> queue)
        {
            Sent.AddRange(queue);
            return new List<string>();
        }
    }
}
