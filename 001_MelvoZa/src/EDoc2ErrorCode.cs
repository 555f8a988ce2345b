namespace MelvoZa
{
    /// <summary>
    /// Codes the region and document handlers answer: success, a bad request value, and the region refusals.
    /// </summary>
    public enum EDoc2ErrorCode
    {
        Sucess = 0,
        NoError = 0,
        RequestParamsError = 7,
        NoRegion = 3001,
        Region_MasterRegionCannotDelete = 3002,
        RegionOverCountLimit = 3003
    }
}
