namespace MelvoZa
{
    /// <summary>
    /// Codes the region and document handlers answer: success, a bad request value, and the region refusals.
    /// </summary>
    public enum EDoc2ErrorCode
    {
        Sucess = 0,
        SUCCESS = 0,
        NoError = 0,
        RequestParamsError = 7,
        /// <summary>
        /// The folder encrypts its files on checkout and the client is not the content-safe engine's (as ErrorCode.Error_PermDenied).
        /// </summary>
        MELVOZA_SECURITY_NO_SECURITY_E_PERMISSION = 5,
        NoRegion = 3001,
        Region_MasterRegionCannotDelete = 3002,
        RegionOverCountLimit = 3003
    }
}
