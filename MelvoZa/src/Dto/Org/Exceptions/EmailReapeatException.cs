namespace MelvoZa.Dto.Org.Exceptions
{
    /// <summary>
    /// The e-mail address is already used.
    /// </summary>
    public class EmailReapeatException : OrganizationException
    {
        public EmailReapeatException(string value) : base("ex_emailReapeat", value)
        {
        }
    }
}
