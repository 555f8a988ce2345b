using System.Collections.Generic;
using MelvoZa.RegionSync;

namespace MelvoZa.Services
{
    /// <summary>
    /// Synchronisation plans between regions, their runs and logs.
    /// </summary>
    public interface IRegionSyncManagement
    {
        int CreateAndTriggerPassivePlan(string token, int fileVerId, int targetRegionId, int sourceRegionId);

        int AddRegionPlan(string token, EDoc2RegionSyncPlan plan, out int planId, out int jobId);

        int GetRegionPlanById(int planId, out EDoc2RegionSyncPlan plan);

        int UpdateRegionPlan(string token, EDoc2RegionSyncPlan plan);

        int RemoveRegionPlan(string token, int planId);

        int GetRegionSyncPlanList(int pageNum, int pageSize, out int totalCount, out List<EDoc2RegionSyncPlan> plans);

        int AddRegionSyncTask(string token, EDoc2RegionSyncTask task, out int taskId);

        int UpdateRegionSyncTask(string token, EDoc2RegionSyncTask task);

        void CheckExistSyncingTask(int planId, out bool exists, out EDoc2RegionSyncTask task);

        int GetLastRegionTaskByPlanId(int planId, out EDoc2RegionSyncTask task);

        int GetFirstTaskByPlanId(int planId, out EDoc2RegionSyncTask task);

        int GetRegionTaskListByPlanId(int planId, int pageNum, int pageSize, out int totalCount, out List<EDoc2RegionSyncTask> tasks);

        void GetTaskCompletedAndFailedFileCount(int taskId, out int completedCount, out int failedCount);

        int AddRegionSyncLog(string token, EDoc2RegionSyncLog log, out int logId);

        int GetLastLogByPlanId(int planId, out EDoc2RegionSyncLog log);

        int GetLastLogByTaskId(int taskId, out EDoc2RegionSyncLog log);

        int GetSyncLogByTaskId(Edoc2RegionLogSearch search, out int totalCount, out List<EDoc2RegionSyncLog> logs);

        int RunRegionSyncPlan(int planId);
    }
}
