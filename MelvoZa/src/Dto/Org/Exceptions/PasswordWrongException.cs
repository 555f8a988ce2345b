namespace MelvoZa.Dto.Org.Exceptions
{
    /// <summary>
    /// The password does not match the account.
    /// </summary>
    public class PasswordWrongException : OrganizationException
    {
        public PasswordWrongException() : base("ex_passwordWrong", "The account or password is wrong.")
        {
        }
    }
}
