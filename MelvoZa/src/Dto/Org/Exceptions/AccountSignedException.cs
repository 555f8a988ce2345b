namespace MelvoZa.Dto.Org.Exceptions
{
    /// <summary>
    /// The account is already signed in and may not sign in again.
    /// </summary>
    public class AccountSignedException : OrganizationException
    {
        public AccountSignedException() : base("ex_accountSigned", "The account is signed in elsewhere.")
        {
        }
    }
}
