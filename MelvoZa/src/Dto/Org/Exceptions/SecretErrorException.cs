namespace MelvoZa.Dto.Org.Exceptions
{
    /// <summary>
    /// The protected administrator may not sign in this way.
    /// </summary>
    public class SecretErrorException : OrganizationException
    {
        public SecretErrorException() : base("ex_secretError", "The administrator is protected.")
        {
        }
    }
}
