namespace MelvoZa.Dto.Org
{
    /// <summary>
    /// The second factor asked at sign-in.
    /// </summary>
    public enum EnableValidateTwoFactorEnum
    {
        None = 0,

        /// <summary>
        /// A time-based one-time password of an authenticator app, from the user's secret key.
        /// </summary>
        GoogleAuthenticator = 1,

        GoogleAuthenticationApp = GoogleAuthenticator
    }
}
