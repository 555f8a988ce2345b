namespace MelvoZa.Dto.Org.Exceptions
{
    /// <summary>
    /// The validate code given at sign-in is wrong.
    /// </summary>
    public class ValidateCodeException : OrganizationException
    {
        public ValidateCodeException() : base("ex_validateCodeError", "The validate code is wrong.")
        {
        }
    }
}
