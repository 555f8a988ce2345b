namespace MelvoZa.Dto.Org
{
    /// <summary>
    /// The codes a client's sign-in answers with besides 0 (signed in) and 1 (another failure): one for each
    /// reason a sign-in is refused, and for each further step it needs.
    /// </summary>
    public static class LoginErrorCode
    {
        public const int WrongPassword = 2;
        public const int UserNotFounded = 3;
        public const int LockedOut = 4;
        public const int AccountLogoff = 5;
        public const int UserExpired = 6;
        public const int UserIPDeny = 7;
        public const int UserIsLogined = 8;
        public const int AdminIsProtect = 9;
        public const int NeedModifyPassword = 10;
        public const int PasswordExpired = 11;
        public const int WrongValidateCode = 12;
        public const int WrongPhone = 13;

        /// <summary>
        /// A code sent to the account's mobile phone is needed.
        /// </summary>
        public const int WrongMonbile = 14;
        public const int SendMobileCodeFailed = 15;
        public const int LicenseException = 16;
        public const int IntegrateLoginError = 17;
        public const int IntegrateLoginConnectError = 18;

        /// <summary>
        /// The authenticator app's code is missing or wrong (the answer the website's two-factor check gives).
        /// </summary>
        public const int WrongAuthenticatorCode = 231;
    }
}
