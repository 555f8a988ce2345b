namespace MelvoZa.Dto.Org.Exceptions
{
    /// <summary>
    /// The authenticator app's code given at sign-in is missing or wrong; Result is the code the sign-in answers.
    /// </summary>
    public class GoogleAuthenticatorCodeNotValidateExpcetion : OrganizationException
    {
        public GoogleAuthenticatorCodeNotValidateExpcetion(int result) : base("ex_validateCodeError", "The authenticator code is wrong.")
        {
            Result = result;
        }

        public int Result { get; private set; }
    }
}
