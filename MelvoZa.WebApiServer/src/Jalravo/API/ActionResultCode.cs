namespace Jalravo.API
{
    /// <summary>
    /// The codes (by name) that the API's filters answer with when they refuse a call.
    /// </summary>
    public enum ActionResultCode
    {
        TokenInvalid,
        SecurityScanFileIPError,
        SecurityScanFileAccountError,
        FuseAntivirusLicenseError,
        FuseBackupLicenseError
    }
}
