namespace MelvoZa.FDFS
{
    /// <summary>
    /// Where a storage of a region keeps its files: on a disk of the region's server, or in a shared folder (the
    /// source of history imports).
    /// </summary>
    public enum RegionStorageType
    {
        Disk = 0,
        SharedFolder = 1
    }
}
