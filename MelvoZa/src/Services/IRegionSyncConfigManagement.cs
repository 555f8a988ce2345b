namespace MelvoZa.Services
{
    /// <summary>
    /// How each region synchronisation plan runs: threads, block size, begin date.
    /// </summary>
    public interface IRegionSyncConfigManagement
    {
        int GetThreadCount(int planId, out int threadCount);

        int GetByteSize(int planId, out int byteSize);

        int GetBeginDate(int planId, out string beginDate);

        int Save(int planId, int threadCount, int byteSize, string beginDate);

        int Delete(int planId);
    }
}
