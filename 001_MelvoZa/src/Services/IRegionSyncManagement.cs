namespace MelvoZa.Services
{
    /// <summary>
    /// Synchronisation plans between regions.
    /// </summary>
    public interface IRegionSyncManagement
    {
    }
}
