namespace MelvoZa.Dto
{
    /// <summary>
    /// The licence the installation runs under.
    /// </summary>
    public class LicenseInfo
    {
    }
}
