namespace MelvoZa.Dto.Org.Exceptions
{
    /// <summary>
    /// The licence is missing, unverified or expired.
    /// </summary>
    public class LicenseException : OrganizationException
    {
        public LicenseException() : base("ex_license", "The licence does not allow this.")
        {
        }
    }
}
