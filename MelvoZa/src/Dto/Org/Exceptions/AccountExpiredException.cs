namespace MelvoZa.Dto.Org.Exceptions
{
    /// <summary>
    /// The account's expiration date has passed.
    /// </summary>
    public class AccountExpiredException : OrganizationException
    {
        public AccountExpiredException() : base("ex_accountExpired", "The account has expired.")
        {
        }
    }
}
