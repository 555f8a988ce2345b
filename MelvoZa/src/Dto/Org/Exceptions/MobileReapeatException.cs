namespace MelvoZa.Dto.Org.Exceptions
{
    /// <summary>
    /// The mobile number is already used.
    /// </summary>
    public class MobileReapeatException : OrganizationException
    {
        public MobileReapeatException(string value) : base("ex_mobileReapeat", value)
        {
        }
    }
}
