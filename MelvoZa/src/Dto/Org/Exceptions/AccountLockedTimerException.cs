namespace MelvoZa.Dto.Org.Exceptions
{
    /// <summary>
    /// The account is locked until its lock time has passed.
    /// </summary>
    public class AccountLockedTimerException : OrganizationException
    {
        public AccountLockedTimerException() : base("ex_accountLocked", "The account is locked for a while.")
        {
        }
    }
}
