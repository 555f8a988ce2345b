namespace MelvoZa.Dto.Org.Exceptions
{
    /// <summary>
    /// The account has been closed.
    /// </summary>
    public class AccountLogoffException : OrganizationException
    {
        public AccountLogoffException() : base("ex_accountLogoff", "The account has been closed.")
        {
        }
    }
}
