namespace MelvoZa.Dto.Org.Exceptions
{
    /// <summary>
    /// No user has the account.
    /// </summary>
    public class AccountNotFoundException : OrganizationException
    {
        public AccountNotFoundException() : base("ex_accountNotFound", "The account does not exist.")
        {
        }
    }
}
