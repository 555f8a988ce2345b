namespace MelvoZa.Platform
{
    /// <summary>
    /// Whether a storage of a region takes new files.
    /// </summary>
    public enum RegionStorageStatus
    {
        Normal = 0,
        Disabled = 1
    }
}
