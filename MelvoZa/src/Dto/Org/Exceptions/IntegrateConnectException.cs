namespace MelvoZa.Dto.Org.Exceptions
{
    /// <summary>
    /// The integrated application's server cannot be reached.
    /// </summary>
    public class IntegrateConnectException : OrganizationException
    {
        public IntegrateConnectException() : base("ex_integrateConnect", "The integrated application cannot be reached.")
        {
        }
    }
}
