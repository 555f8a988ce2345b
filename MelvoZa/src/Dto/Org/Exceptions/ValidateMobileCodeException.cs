namespace MelvoZa.Dto.Org.Exceptions
{
    /// <summary>
    /// The sign-in needs a code sent to the account's mobile phone: Key names the code to send.
    /// </summary>
    public class ValidateMobileCodeException : OrganizationException
    {
        public ValidateMobileCodeException(string mobile, string key) : base("ex_validateMobileCode", "A code sent to the mobile phone is needed.")
        {
            Mobile = mobile;
            Key = key;
        }

        public string Mobile { get; private set; }

        public string Key { get; private set; }
    }
}
