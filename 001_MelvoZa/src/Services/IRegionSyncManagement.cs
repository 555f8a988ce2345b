namespace MelvoZa.Services
{
    /// <summary>
    /// Synchronisation plans between regions.
    /// </summary>
    public interface IRegionSyncManagement
    {
        int CreateAndTriggerPassivePlan(string token, int fileVerId, int targetRegionId, int sourceRegionId);
    }
}
