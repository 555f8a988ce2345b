namespace MelvoZa.Dto.Org.Exceptions
{
    /// <summary>
    /// The account still has the default password, which must be changed before sign-in.
    /// </summary>
    public class NeedModifyDefaultPasswordException : OrganizationException
    {
        public NeedModifyDefaultPasswordException() : base("ex_needModifyDefaultPassword", "The default password must be changed.")
        {
        }
    }
}
