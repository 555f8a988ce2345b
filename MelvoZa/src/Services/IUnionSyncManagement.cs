using System.Collections.Generic;
using MelvoZa.Api.UnionSync.SpecifiedFilePlan;
using MelvoZa.UnionSync;

namespace MelvoZa.Services
{
    /// <summary>
    /// Union servers (other servers of this program), the plans that copy files to their folders, their runs and logs.
    /// </summary>
    public interface IUnionSyncManagement
    {
        int GetUnionSyncById(int syncId, out UnionSyncModel sync);

        int GetUnionSyncList(out List<UnionSyncModel> syncs);

        int AddUnionSync(string token, UnionSyncModel sync);

        int UpdateUnionSync(string token, UnionSyncModel sync);

        int DeleteUnionSync(string token, int syncId);

        int AddUnionPlan(string token, EDoc2UnionSyncPlan plan, out int planId, out int jobId);

        int UpdateUnionPlan(string token, EDoc2UnionSyncPlan plan);

        int GetUnionPlanById(int planId, out EDoc2UnionSyncPlan plan);

        int RemoveUnionPlan(string token, int planId);

        int GetUnionSyncPlanList(int pageNum, int pageSize, ref int totalCount, ref List<UnionSyncPlanDto> plans);

        int GetUnionSyncPlanList(ref List<UnionSyncPlanDto> plans);

        string GetTargetFolderName(int syncId, string planFolderId);

        int CreateUnionSyncTask(string token, EDoc2UnionSyncTask task, out int taskId);

        int UpdateUnionSyncTask(string token, EDoc2UnionSyncTask task);

        void CheckExistSyncingTask(int planId, out bool exists, out EDoc2UnionSyncTask task);

        int GetUnionSyncTaskCountByPlanId(int planId, out int count);

        int GetLastUnionTaskByPlanId(int planId, out EDoc2UnionSyncTask task);

        int GetUnionTaskListByPlanId(int planId, int pageNum, int pageSize, out int totalCount, out List<EDoc2UnionSyncTask> tasks);

        int GetFirstTaskByPlanId(int planId, out EDoc2UnionSyncTask task);

        void GetTaskCompletedAndFailedFileCount(int taskId, out int completedCount, out int failedCount);

        int GetUnionSyncTask(int taskId, out EDoc2UnionSyncTask task);

        int CreateUnionSyncLog(string token, EDoc2UnionSyncLog log, out string logId);

        int GetLastLogByPlanId(int planId, out EDoc2UnionSyncLog log);

        int GetLastLogByTaskId(int taskId, out EDoc2UnionSyncLog log);

        int GetSyncLogByTaskId(EDoc2UnionSyncLogSearch search, List<EDoc2UnionSyncLog> progressLogs, out int totalCount, out List<EDoc2UnionSyncLog> logs);

        int GetUnionSyncConfig(int planId, out EDoc2UnionSyncConfig config);

        int SetUnionSyncConfig(string token, EDoc2UnionSyncConfig config);

        void GetTargetTokenBase(int syncId, ref string token, ref string targetToken);

        int CheckFolderIsContain(int folderId, string planFolderIds, out bool isContains);

        int CreateAndTriggerSpecifiedFilePlan(string token, SpecifiedFileSyncParameter parameter, out EDoc2UnionSyncTask task);

        int RunUnionSyncPlan(int planId, int taskId);
    }
}
