namespace MelvoZa.Services
{
    /// <summary>
    /// The shared storage folder on the local disk.
    /// </summary>
    public interface ISharedStorageProvider
    {
    }
}
