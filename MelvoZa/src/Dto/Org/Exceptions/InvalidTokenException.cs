namespace MelvoZa.Dto.Org.Exceptions
{
    /// <summary>
    /// The token is missing or no signed-in user has it.
    /// </summary>
    public class InvalidTokenException : OrganizationException
    {
        public InvalidTokenException() : base("ex_invalidToken", "Not signed in, or the sign-in has expired.")
        {
        }
    }
}
