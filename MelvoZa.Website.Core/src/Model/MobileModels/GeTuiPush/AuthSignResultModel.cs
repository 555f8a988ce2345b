/*
 * Holds a result string and an auth_token string, both settable.
 */
namespace MelvoZa.Website.Model.MobileModels.GeTuiPush
{
    public class AuthSignResultModel
    {
        public string result { get; set; }
        public string auth_token { get; set; }
    }
}
