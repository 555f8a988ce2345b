namespace MelvoZa.Dto.Org.Exceptions
{
    /// <summary>
    /// The account's password is older than the password strategy allows.
    /// </summary>
    public class PasswordExpiredException : OrganizationException
    {
        public PasswordExpiredException() : base("ex_passwordExpired", "The password has expired.")
        {
        }
    }
}
