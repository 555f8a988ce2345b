namespace MelvoZa.Region
{
    /// <summary>
    /// Roles of a region.
    /// </summary>
    public enum RegionTypes
    {
    }
}
