namespace MelvoZa.Dto.Org.Exceptions
{
    /// <summary>
    /// The sign-in through an integrated application failed.
    /// </summary>
    public class IntegrateException : OrganizationException
    {
        public IntegrateException() : base("ex_integrate", "The integrated sign-in failed.")
        {
        }
    }
}
