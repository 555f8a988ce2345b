namespace MelvoZa.Common
{
    /// <summary>
    /// Gives server code the access code that impersonation asks for.
    /// </summary>
    public static class ImpersonateHelper
    {
        public static string GetAccessToken()
        {
            return new AccessToken().GetAccessToken();
        }
    }
}
