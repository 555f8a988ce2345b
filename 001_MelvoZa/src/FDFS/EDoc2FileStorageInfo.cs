namespace MelvoZa.FDFS
{
    /// <summary>
    /// Where a file version is stored.
    /// </summary>
    public class EDoc2FileStorageInfo
    {
    }
}
