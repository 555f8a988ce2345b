namespace MelvoZa.Dto.Org.Exceptions
{
    /// <summary>
    /// The new password is the password in use.
    /// </summary>
    public class PasswordRepeatException : OrganizationException
    {
        public PasswordRepeatException() : base("ex_passwordRepeat", "The new password must differ from the password in use.")
        {
        }
    }
}
