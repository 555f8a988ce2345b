namespace MelvoZa.Dto.Org
{
    /// <summary>
    /// Who signs in. A sign-in form sends the password (and DomainIp, empty when it is no domain sign-in);
    /// server code that signs in on behalf of an account sends neither.
    /// </summary>
    public class AuthenticationInfo
    {
        public string Account { get; set; }

        /// <summary>
        /// The password, or the hex MD5 of it.
        /// </summary>
        public string Password { get; set; }

        /// <summary>
        /// The address of the domain server of a domain sign-in; empty for an ordinary sign-in.
        /// </summary>
        public string DomainIp { get; set; }
    }
}
