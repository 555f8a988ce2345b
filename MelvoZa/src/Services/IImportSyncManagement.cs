using System;
using System.Collections.Generic;
using MelvoZa.ImportSync;
using MelvoZa.Storage;

namespace MelvoZa.Services
{
    /// <summary>
    /// Plans that import folder trees from disk, their runs and the log of each file.
    /// </summary>
    public interface IImportSyncManagement
    {
        int AddImportSyncPlan(string token, EDoc2ImportSyncPlan plan, out int planId, out int jobId);

        int RemoveImportSyncPlan(string token, int planId);

        int GetImportSyncPlanList(out List<EDoc2ImportSyncPlan> plans);

        int GetImportSyncPlanById(int planId, out EDoc2ImportSyncPlan plan);

        /// <summary>
        /// The plan's files imported and failed, over all its runs.
        /// </summary>
        Tuple<int, int> GetLogCountByPlanId(int planId, int sourceDirId);

        /// <summary>
        /// Makes the file in the folder with the content (which it closes), in the storage the upload rules choose;
        /// the new file's id, else 0 and why.
        /// </summary>
        int ImportFile(string token, int folderId, string fileName, long length, System.IO.Stream content, out string error);

        int AddImportSyncTask(string token, EDoc2ImportSyncTask task, out int taskId);

        int UpdateImportSyncTask(string token, EDoc2ImportSyncTask task);

        void CheckExistSyncingTask(int planId, out bool exists, out EDoc2ImportSyncTask task);

        int GetRunningImportSyncTaskByPlanId(int planId, out EDoc2ImportSyncTask task);

        int GetImportSyncTaskListByPlanId(int planId, int pageNum, int pageSize, out int totalCount, out List<EDoc2ImportSyncTask> tasks);

        int GetFirstTaskByPlanId(int planId, out EDoc2ImportSyncTask task);

        void GetTaskCompletedAndFailedFileCount(int taskId, out int completedCount, out int failedCount);

        int AddImportSyncLog(string token, EDoc2ImportSyncLog log, out string logId);

        int GetLastLogByPlanId(int planId, out EDoc2ImportSyncLog log);

        int GetLastLogByTaskId(int taskId, out EDoc2ImportSyncLog log);

        int GetSyncLogByTaskId(Edoc2ImportSyncLogSearch search, out int totalCount, out List<EDoc2ImportSyncLog> logs);

        /// <summary>
        /// The number of file versions the storage holds.
        /// </summary>
        int GetFileVerCountByDirId(int dirId);

        /// <summary>
        /// Up to pageSize file versions the storage holds.
        /// </summary>
        int GetSyncLog(int pageSize, int dirId, out List<int> fileVerIds);

        /// <summary>
        /// Moves the version's stored data into this region's first storage.
        /// </summary>
        int UpdateFileVerDirId(int fileVerId);

        IEDoc2StorageDirectory GetUsedStorageDirectory(int regionId);

        IEDoc2StorageDirectory GetImportStorageDirectory(int regionId);

        /// <summary>
        /// Runs the plan once: imports its source tree (folders, then files) into its target folder, as a new run.
        /// </summary>
        int RunImportSyncPlan(int planId);
    }
}
