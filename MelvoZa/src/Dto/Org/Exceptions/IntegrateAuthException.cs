namespace MelvoZa.Dto.Org.Exceptions
{
    /// <summary>
    /// The integrated application refused the account's credentials.
    /// </summary>
    public class IntegrateAuthException : OrganizationException
    {
        public IntegrateAuthException() : base("ex_integrateAuth", "The integrated application refused the sign-in.")
        {
        }
    }
}
