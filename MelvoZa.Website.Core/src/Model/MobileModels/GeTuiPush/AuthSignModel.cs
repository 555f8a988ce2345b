/*
 * Holds the sign, timestamp and appkey strings of an auth-sign request.
 */
namespace MelvoZa.Website.Model.MobileModels.GeTuiPush
{
    public class AuthSignModel
    {
        public string sign { get; set; }
        public string timestamp { get; set; }
        public string appkey { get; set; }
    }
}
