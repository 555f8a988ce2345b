namespace MelvoZa.Dto.Org.Exceptions
{
    /// <summary>
    /// The login strategy denies sign-in from the client's address.
    /// </summary>
    public class IPDenyExpcetion : OrganizationException
    {
        public IPDenyExpcetion() : base("ex_ipDeny", "Sign-in from this address is denied.")
        {
        }
    }
}
