namespace MelvoZa.FDFS
{
    /// <summary>
    /// Kinds of storage a file can be kept on. The local disk of the region's server has several names.
    /// </summary>
    public enum StoragePlatform
    {
        all = 0,
        Local = 1,
        LocalStorage = 1,
        DMS = 1,
        WINDOWS = 1,
        FDFS = 2,
        MELVOZA_STORAGE_PLATFORM_FDFS = 2,
        NAS = 3,
        WEBFILESERVER = 4
    }
}
