namespace MelvoZa.FDFS
{
    /// <summary>
    /// Whether a storage of a region takes new files.
    /// </summary>
    public enum RegionStorageStatus
    {
        Normal = 0,
        Valid = 0,
        Disabled = 1
    }
}
