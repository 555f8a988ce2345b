namespace MelvoZa.Dto.Org.Exceptions
{
    /// <summary>
    /// The account is locked.
    /// </summary>
    public class AccountLockedException : OrganizationException
    {
        public AccountLockedException() : base("ex_accountLocked", "The account is locked.")
        {
        }
    }
}
