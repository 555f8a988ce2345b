namespace MelvoZa.Region
{
    /// <summary>
    /// Roles of a region. The code names each role in several ways; the names of one role share one value,
    /// and a company node is the primary (main) region.
    /// </summary>
    public enum RegionTypes
    {
        Primary = 1,
        Head = 1,
        Master = 1,
        Company = 1,
        Branch = 2,
        SecondaryRegion = 2,
        RegionServer = 2,
        REMOTE = 2,
        Local = 3,
        LocalAgent = 3,
        DocumentStoreServer = 3,
        本地 = 3,
        三方互联域 = 4
    }
}
