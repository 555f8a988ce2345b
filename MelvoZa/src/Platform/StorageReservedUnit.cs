namespace MelvoZa.Platform
{
    /// <summary>
    /// The unit of a storage's reserved space.
    /// </summary>
    public enum StorageReservedUnit
    {
        B = 0,
        KB = 1,
        MB = 2,
        GB = 3,
        TB = 4
    }
}
