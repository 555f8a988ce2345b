namespace MelvoZa.Services
{
    /// <summary>
    /// Storages of each region and their space.
    /// </summary>
    public interface IRegionStorageManagement
    {
    }
}
