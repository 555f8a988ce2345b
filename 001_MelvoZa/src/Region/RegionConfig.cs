namespace MelvoZa.Region
{
    /// <summary>
    /// The region (site) this node runs as.
    /// </summary>
    public static class RegionConfig
    {
    }
}
