namespace MelvoZa.Dto.Org.Exceptions
{
    /// <summary>
    /// The mobile phone number given at sign-in is not the account's.
    /// </summary>
    public class AccountPhoneWrongException : OrganizationException
    {
        public AccountPhoneWrongException() : base("ex_accountPhoneWrong", "The mobile phone number is wrong.")
        {
        }
    }
}
