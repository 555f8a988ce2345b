/*
 * Runs import-sync plans, where each plan links a source directory on the server's disk to a
 * target document folder and to a scheduler job. A run is recorded as a task. RunImportSyncPlan
 * impersonates the plan's creator, records a Running task, and walks the source tree through
 * ImportFolder and ImportFile, creating missing folders and files. Each item gets a log row, and
 * the task is then marked Finished or Failed. Data entities are read and written through the
 * DataProviderManager and turned into DTOs by ToPlan, ToLog and Tasks. Further helpers list
 * numerically named file versions in a storage directory and move a version to the storage chosen
 * by the current region's rule.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using MelvoZa.Common;
using MelvoZa.Data.DataEntities;
using MelvoZa.Document;
using MelvoZa.Dto.Org;
using MelvoZa.FDFS;
using MelvoZa.FileAgent;
using MelvoZa.ImportSync;
using MelvoZa.Region;
using MelvoZa.RuleStorageService;
using MelvoZa.Storage;

namespace MelvoZa.Services
{
    public class ImportSyncManagement : EDoc2ServiceBase, IImportSyncManagement, IBaseManagement
    {
        /// <summary>
        /// Resolved from the service instance on every access.
        /// </summary>
        private Data.DataProviderManager Data
        {
            get { return _instance.DataProviderManager; }
        }

        /// <summary>
        /// Adds the plan (its source folder on disk and its target folder must exist) and its scheduled job: a
        /// cron plan, not yet enabled, whose one task runs the import.
        /// </summary>
        public int AddImportSyncPlan(string token, EDoc2ImportSyncPlan plan, out int planId, out int jobId)
        {
            // The outputs are zeroed first, so every early return leaves them at 0.
            planId = jobId = 0;
            UserInfo user;
            int result = _instance.OrgnizationManagement.GetCurrentUserInfo(token, out user);
            if (result != (int)EDocErrorCode.Success)
            {
                return result;
            }
            // The source path is checked on this server's disk when the plan is added, and the
            // target folder must exist as a folder row. SourceDirId and TargetDirId are copied
            // without checks.
            if (string.IsNullOrEmpty(plan.SourcePath) || !Directory.Exists(plan.SourcePath) || Data.DmsFolderDataProvider.SelectByPrimaryKeys(plan.TargetFolderId) == null)
            {
                return (int)EDoc2ErrorCode.RequestParamsError;
            }
            var entity = new DmsImportSyncPlanDataEntity
            {
                PlanName = plan.PlanName,
                SourceDirId = plan.SourceDirId,
                TargetDirId = plan.TargetDirId,
                SourcePath = plan.SourcePath,
                TargetFolderId = plan.TargetFolderId,
                CreatorAccount = user.Account,
                CreateTime = DateTime.Now
            };
            // The insert must come first, because the job name and job argument use entity.PlanId.
            // Plan 7 gives job "ImportSync 7" with argument "7", and the second write then stores
            // the JobId.
            Data.ImportSyncPlanDataProvider.Insert(entity);
            entity.JobId = _instance.SchedulerManagement.AddJob("ImportSync " + entity.PlanId, plan.PlanName, typeof(ImportSyncJob), entity.PlanId.ToString());
            Data.ImportSyncPlanDataProvider.Update(entity);
            planId = entity.PlanId;
            jobId = entity.JobId;
            return (int)EDocErrorCode.Success;
        }

        /// <summary>
        /// Deletes the plan with its job, runs and logs.
        /// </summary>
        public int RemoveImportSyncPlan(string token, int planId)
        {
            // A missing plan returns Unsuccessful with nothing touched. Otherwise the plan row
            // goes first, then its job, tasks and logs.
            DmsImportSyncPlanDataEntity plan = Data.ImportSyncPlanDataProvider.SelectByPrimaryKeys(planId);
            if (plan == null)
            {
                return (int)EDocErrorCode.Unsuccessful;
            }
            Data.ImportSyncPlanDataProvider.Delete(plan);
            _instance.SchedulerManagement.RemoveJob(plan.JobId);
            foreach (DmsImportSyncTaskDataEntity task in Data.ImportSyncTaskDataProvider.Query(t => t.PlanId == planId))
            {
                Data.ImportSyncTaskDataProvider.Delete(task);
            }
            foreach (DmsImportSyncLogDataEntity log in Data.ImportSyncLogDataProvider.Query(l => l.PlanId == planId))
            {
                Data.ImportSyncLogDataProvider.Delete(log);
            }
            return (int)EDocErrorCode.Success;
        }

        public int GetImportSyncPlanList(out List<EDoc2ImportSyncPlan> plans)
        {
            // Plans are ordered by PlanId ascending.
            plans = Data.ImportSyncPlanDataProvider.Select().OrderBy(p => p.PlanId).Select(ToPlan).ToList();
            return (int)EDocErrorCode.Success;
        }

        public int GetImportSyncPlanById(int planId, out EDoc2ImportSyncPlan plan)
        {
            DmsImportSyncPlanDataEntity entity = Data.ImportSyncPlanDataProvider.SelectByPrimaryKeys(planId);
            plan = entity == null ? null : ToPlan(entity);
            return entity == null ? (int)EDocErrorCode.Unsuccessful : (int)EDocErrorCode.Success;
        }

        public Tuple<int, int> GetLogCountByPlanId(int planId, int sourceDirId)
        {
            // Item1 counts successful log rows and Item2 failed ones, across all runs of the plan.
            return Tuple.Create(Data.ImportSyncLogDataProvider.QueryCount(l => l.PlanId == planId && l.IsSuccess),
                Data.ImportSyncLogDataProvider.QueryCount(l => l.PlanId == planId && !l.IsSuccess));
        }

        public int AddImportSyncTask(string token, EDoc2ImportSyncTask task, out int taskId)
        {
            // A default StartTime is replaced by the current time. CopyTask never copies
            // StartTime, so it is fixed once the task is added.
            var entity = new DmsImportSyncTaskDataEntity { StartTime = task.StartTime == default(DateTime) ? DateTime.Now : task.StartTime };
            CopyTask(task, entity);
            Data.ImportSyncTaskDataProvider.Insert(entity);
            // The TaskId is read after the insert, which assigns it.
            taskId = entity.TaskId;
            return (int)EDocErrorCode.Success;
        }

        public int UpdateImportSyncTask(string token, EDoc2ImportSyncTask task)
        {
            DmsImportSyncTaskDataEntity entity = Data.ImportSyncTaskDataProvider.SelectByPrimaryKeys(task.TaskId);
            if (entity == null)
            {
                return (int)EDocErrorCode.Unsuccessful;
            }
            // The TaskId and StartTime of the stored row stay as they were, and only the fields in
            // CopyTask change.
            CopyTask(task, entity);
            Data.ImportSyncTaskDataProvider.Update(entity);
            return (int)EDocErrorCode.Success;
        }

        public void CheckExistSyncingTask(int planId, out bool exists, out EDoc2ImportSyncTask task)
        {
            // The lookup's return code is ignored, so exists only mirrors whether a task came
            // back.
            GetRunningImportSyncTaskByPlanId(planId, out task);
            exists = task != null;
        }

        public int GetRunningImportSyncTaskByPlanId(int planId, out EDoc2ImportSyncTask task)
        {
            // Tasks are ordered by TaskId descending, so with several Running tasks the newest one
            // is returned.
            task = Tasks(planId).FirstOrDefault(t => t.Status == EDoc2ImportSyncTask.Running);
            return task == null ? (int)EDocErrorCode.Unsuccessful : (int)EDocErrorCode.Success;
        }

        /// <summary>
        /// A page (from 0) of the plan's runs, the latest first.
        /// </summary>
        public int GetImportSyncTaskListByPlanId(int planId, int pageNum, int pageSize, out int totalCount, out List<EDoc2ImportSyncTask> tasks)
        {
            List<EDoc2ImportSyncTask> all = Tasks(planId);
            totalCount = all.Count;
            // With pageNum 2 and pageSize 10, 20 tasks are skipped and the next 10 are returned.
            // totalCount always counts all of them.
            tasks = all.Skip(pageNum * pageSize).Take(pageSize).ToList();
            return (int)EDocErrorCode.Success;
        }

        /// <summary>
        /// The plan's latest run.
        /// </summary>
        public int GetFirstTaskByPlanId(int planId, out EDoc2ImportSyncTask task)
        {
            task = Tasks(planId).FirstOrDefault();
            return task == null ? (int)EDocErrorCode.Unsuccessful : (int)EDocErrorCode.Success;
        }

        public void GetTaskCompletedAndFailedFileCount(int taskId, out int completedCount, out int failedCount)
        {
            // These counts cover one run only, unlike GetLogCountByPlanId.
            completedCount = Data.ImportSyncLogDataProvider.QueryCount(l => l.TaskId == taskId && l.IsSuccess);
            failedCount = Data.ImportSyncLogDataProvider.QueryCount(l => l.TaskId == taskId && !l.IsSuccess);
        }

        public int AddImportSyncLog(string token, EDoc2ImportSyncLog log, out string logId)
        {
            // The LogId and CreateTime are always set here, and any values on the incoming log are
            // ignored.
            var entity = new DmsImportSyncLogDataEntity
            {
                LogId = Guid.NewGuid().ToString("N"),
                PlanId = log.PlanId,
                TaskId = log.TaskId,
                FilePath = log.FilePath,
                FileId = log.FileId,
                IsSuccess = log.IsSuccess,
                Message = log.Message,
                CreateTime = DateTime.Now
            };
            Data.ImportSyncLogDataProvider.Insert(entity);
            logId = entity.LogId;
            return (int)EDocErrorCode.Success;
        }

        public int GetLastLogByPlanId(int planId, out EDoc2ImportSyncLog log)
        {
            // "Last" means the latest CreateTime across all of the plan's runs.
            log = Data.ImportSyncLogDataProvider.Query(l => l.PlanId == planId).OrderByDescending(l => l.CreateTime).Select(ToLog).FirstOrDefault();
            return log == null ? (int)EDocErrorCode.Unsuccessful : (int)EDocErrorCode.Success;
        }

        public int GetLastLogByTaskId(int taskId, out EDoc2ImportSyncLog log)
        {
            log = Data.ImportSyncLogDataProvider.Query(l => l.TaskId == taskId).OrderByDescending(l => l.CreateTime).Select(ToLog).FirstOrDefault();
            return log == null ? (int)EDocErrorCode.Unsuccessful : (int)EDocErrorCode.Success;
        }

        /// <summary>
        /// A page (from 0) of the run's logs in the order they were written.
        /// </summary>
        public int GetSyncLogByTaskId(Edoc2ImportSyncLogSearch search, out int totalCount, out List<EDoc2ImportSyncLog> logs)
        {
            // A null IsSuccess returns both outcomes, and otherwise only the matching ones.
            List<EDoc2ImportSyncLog> all = Data.ImportSyncLogDataProvider.Query(l => l.TaskId == search.TaskId)
                .Where(l => search.IsSuccess == null || l.IsSuccess == search.IsSuccess.Value)
                .OrderBy(l => l.CreateTime)
                .Select(ToLog)
                .ToList();
            totalCount = all.Count;
            // A PageSize of 0 or less returns every matching log instead of a page.
            logs = search.PageSize > 0 ? all.Skip(search.PageNum * search.PageSize).Take(search.PageSize).ToList() : all;
            return (int)EDocErrorCode.Success;
        }

        public int GetFileVerCountByDirId(int dirId)
        {
            List<int> fileVerIds;
            // int.MaxValue makes Take impose no limit, so every numerically named file is counted.
            GetSyncLog(int.MaxValue, dirId, out fileVerIds);
            return fileVerIds.Count;
        }

        public int GetSyncLog(int pageSize, int dirId, out List<int> fileVerIds)
        {
            fileVerIds = new List<int>();
            // The dirId is a region storage key. A missing storage gives Unsuccessful, and a
            // missing "files" directory gives Success; both leave an empty list.
            RegionStorageDataEntity storage = Data.RegionStorageDataProvider.SelectByPrimaryKeys(dirId);
            if (storage == null)
            {
                return (int)EDocErrorCode.Unsuccessful;
            }
            string files = Path.Combine(storage.StoragePath, "files");
            if (Directory.Exists(files))
            {
                int fileVerId = 0;
                // Only names that parse as int are kept, sorted numerically before the page is
                // taken. So "10", "2" and "a.tmp" become 2, 10.
                fileVerIds = Directory.GetFiles(files).Select(Path.GetFileName).Where(n => int.TryParse(n, out fileVerId)).Select(int.Parse).OrderBy(i => i).Take(pageSize).ToList();
            }
            return (int)EDocErrorCode.Success;
        }

        public int UpdateFileVerDirId(int fileVerId)
        {
            EDoc2FileStorageInfo stored;
            RegionStorageRuleResult target;
            // This looks up where the version is stored now and where the current region's
            // FILE_DATA rule would place it, and either lookup failing returns Unsuccessful.
            if (_instance.FDFSManagement.GetFileStorageInfo(fileVerId, RegionConfig.CurrentRegionId, out stored) != (int)EDocErrorCode.Success
                || _instance.RuleStorageManagement.GetRegionStorageRuleResult(RegionConfig.CurrentRegionId, 0, FileStorageType.FILE_DATA, out target) != (int)EDocErrorCode.Success)
            {
                return (int)EDocErrorCode.Unsuccessful;
            }
            // Only the storage root changes, while the relative path is kept. With roots /a and /b
            // and relative path x/y, the file moves from /a/x/y to /b/x/y, replacing any file
            // already there.
            if (stored.StorageId != target.StorageId)
            {
                string from = Path.Combine(Data.RegionStorageDataProvider.SelectByPrimaryKeys(stored.StorageId).StoragePath, stored.StoragePath);
                string to = Path.Combine(Data.RegionStorageDataProvider.SelectByPrimaryKeys(target.StorageId).StoragePath, stored.StoragePath);
                Directory.CreateDirectory(Path.GetDirectoryName(to));
                File.Move(from, to, true);
            }
            return (int)EDocErrorCode.Success;
        }

        public IEDoc2StorageDirectory GetUsedStorageDirectory(int regionId)
        {
            return _instance.StorageManagement.FindDirectory(regionId, 0);
        }

        public IEDoc2StorageDirectory GetImportStorageDirectory(int regionId)
        {
            return _instance.StorageManagement.FindDirectory(regionId, 2);
        }

        public int RunImportSyncPlan(int planId)
        {
            DmsImportSyncPlanDataEntity plan = Data.ImportSyncPlanDataProvider.SelectByPrimaryKeys(planId);
            if (plan == null)
            {
                return (int)EDocErrorCode.Unsuccessful;
            }
            string token;
            // The creator's account is impersonated so that folders and files are made in that
            // user's name. The result is checked inside the try, so a failed login still leaves a
            // recorded Failed task.
            int result = _instance.OrgnizationManagement.ImpersonateByLoginName(plan.CreatorAccount, string.Empty, new AccessToken().GetAccessToken(), out token);
            int taskId;
            // The task is recorded as Running before any check, so a call that finds its plan
            // leaves a task row that ends as Finished or Failed.
            AddImportSyncTask(token, new EDoc2ImportSyncTask { PlanId = planId, Status = EDoc2ImportSyncTask.Running }, out taskId);
            DmsImportSyncTaskDataEntity task = Data.ImportSyncTaskDataProvider.SelectByPrimaryKeys(taskId);
            try
            {
                IEDoc2Folder target;
                if (result != (int)EDocErrorCode.Success || !Directory.Exists(plan.SourcePath) || _instance.DocumentManagement.GetFolderById(plan.TargetFolderId, out target) != (int)EDocErrorCode.Success)
                {
                    throw new InvalidOperationException("The source folder, the target folder or the plan's account is missing.");
                }
                string targetPath;
                // The target folder's name path prefixes every logged path, joined with
                // backslashes.
                _instance.EDoc2FolderManagement.GetFolderNamePath(target.FolderPath, out targetPath);
                ImportFolder(token, plan, taskId, new DirectoryInfo(plan.SourcePath), target.FolderId, targetPath);
                task.Status = EDoc2ImportSyncTask.Finished;
            }
            catch (Exception ex)
            {
                // The exception message is kept in Remark, where the run's list shows it.
                task.Status = EDoc2ImportSyncTask.Failed;
                task.Remark = ex.Message;
            }
            // EndTime is written whether the run finished or failed.
            task.EndTime = DateTime.Now;
            Data.ImportSyncTaskDataProvider.Update(task);
            return task.Status == EDoc2ImportSyncTask.Finished ? (int)EDocErrorCode.Success : (int)EDocErrorCode.Unsuccessful;
        }

        /// <summary>
        /// Imports the folders of the directory (into folders of the same names, made where missing), then its
        /// files; a file whose name the folder already has is left as it is.
        /// </summary>
        private void ImportFolder(string token, DmsImportSyncPlanDataEntity plan, int taskId, DirectoryInfo directory, int folderId, string path)
        {
            List<IEDoc2Folder> folders;
            _instance.DocumentManagement.GetChildFolderList(token, folderId, out folders);
            foreach (DirectoryInfo subDirectory in directory.GetDirectories().OrderBy(d => d.Name))
            {
                // Subfolders are matched by name ignoring case, so "Docs" reuses an existing
                // "docs".
                IEDoc2Folder folder = (folders ?? new List<IEDoc2Folder>()).FirstOrDefault(f => string.Equals(f.FolderName, subDirectory.Name, StringComparison.OrdinalIgnoreCase));
                int result = folder != null ? (int)EDocErrorCode.Success
                    : _instance.DocumentManagement.CreateFolder(token, folderId, subDirectory.Name, null, 0, 0, 0, null, null, 0, out folder);
                if (result != (int)EDocErrorCode.Success)
                {
                    // A fileId of 0 makes the log row a failure, and continue skips that
                    // subdirectory's whole subtree.
                    Log(token, plan, taskId, path + "\\" + subDirectory.Name, 0, "folder not made: " + result);
                    continue;
                }
                // The recursion is depth-first, and at each level the subfolders are imported
                // before the files.
                ImportFolder(token, plan, taskId, subDirectory, folder.FolderId, path + "\\" + subDirectory.Name);
            }
            List<IEDoc2File> files;
            _instance.DocumentManagement.GetChildFileList(token, folderId, out files);
            foreach (FileInfo source in directory.GetFiles().OrderBy(f => f.Name))
            {
                IEDoc2File existing = (files ?? new List<IEDoc2File>()).FirstOrDefault(f => string.Equals(f.FileName, source.Name, StringComparison.OrdinalIgnoreCase));
                string message = "already there";
                // A file whose name matches is logged with its existing id, so it counts as a
                // success. Only a new file is opened and imported, and a successful import leaves
                // the message null.
                int fileId = existing?.FileId ?? ImportFile(token, folderId, source.Name, source.Length, source.OpenRead(), out message);
                Log(token, plan, taskId, path + "\\" + source.Name, fileId, message);
            }
        }

        /// <summary>
        /// Makes the file in the folder and writes its content to the storage the upload rules choose; the id of
        /// the new file, else 0 and why.
        /// </summary>
        public int ImportFile(string token, int folderId, string fileName, long length, Stream content, out string error)
        {
            RuleStorageResult rule;
            // The rule chooses the region for both the file record and the write, and its return
            // code is not checked.
            _instance.RuleStorageManagement.GetUploadRuleResult(token, folderId, 0, length, false, 0, out rule);
            IEDoc2File file;
            int result = _instance.DocumentManagement.CreateFile(rule.RegionId, token, folderId, fileName, null, null, Path.GetExtension(fileName), null, 0, length, false, null, null, out file);
            if (result != (int)EDocErrorCode.Success)
            {
                // The caller's stream is disposed on this path too, because ImportFile takes
                // ownership of it.
                content.Dispose();
                error = "file not made: " + result;
                return 0;
            }
            using (Stream stream = content)
            {
                FADownloadResult written = FileAgentBase.Create(FA.FAInstance, _instance)
                    .WriteFileAsync(token, rule.RegionId, new FAInput(file.FileLastVerId, FileStorageType.FILE_DATA, rule, fileName), stream).Result;
                if (!written.IsSuccess)
                {
                    // After a failed write the created record is undone, so no empty file is left
                    // in the folder.
                    _instance.DocumentManagement.UndoCreateFile(token, file.FileId);
                    error = written.Reason;
                    return 0;
                }
            }
            // The file is marked normal only after its content is stored.
            _instance.DocumentManagement.SetFileStateNormal(token, file.FileId);
            error = null;
            return file.FileId;
        }

        private void Log(string token, DmsImportSyncPlanDataEntity plan, int taskId, string filePath, int fileId, string message)
        {
            string logId;
            // A log row counts as successful exactly when a positive file id was recorded.
            AddImportSyncLog(token, new EDoc2ImportSyncLog { PlanId = plan.PlanId, TaskId = taskId, FilePath = filePath, FileId = fileId, IsSuccess = fileId > 0, Message = message }, out logId);
        }

        private List<EDoc2ImportSyncTask> Tasks(int planId)
        {
            // Runs are ordered newest first by TaskId, which is what "first" and the paging in the
            // callers rely on.
            return Data.ImportSyncTaskDataProvider.Query(t => t.PlanId == planId)
                .OrderByDescending(t => t.TaskId)
                .Select(t => new EDoc2ImportSyncTask { TaskId = t.TaskId, PlanId = t.PlanId, Status = t.Status, StartTime = t.StartTime, EndTime = t.EndTime, Remark = t.Remark })
                .ToList();
        }

        /// <summary>
        /// TaskId and StartTime are left alone, so the updates go only through the fields copied
        /// here.
        /// </summary>
        private static void CopyTask(EDoc2ImportSyncTask task, DmsImportSyncTaskDataEntity entity)
        {
            entity.PlanId = task.PlanId;
            entity.Status = task.Status;
            entity.EndTime = task.EndTime;
            entity.Remark = task.Remark;
        }

        private static EDoc2ImportSyncPlan ToPlan(DmsImportSyncPlanDataEntity entity)
        {
            return new EDoc2ImportSyncPlan
            {
                PlanId = entity.PlanId,
                PlanName = entity.PlanName,
                JobId = entity.JobId,
                SourceDirId = entity.SourceDirId,
                TargetDirId = entity.TargetDirId,
                SourcePath = entity.SourcePath,
                TargetFolderId = entity.TargetFolderId,
                CreatorAccount = entity.CreatorAccount,
                CreateTime = entity.CreateTime
            };
        }

        private static EDoc2ImportSyncLog ToLog(DmsImportSyncLogDataEntity entity)
        {
            return new EDoc2ImportSyncLog
            {
                LogId = entity.LogId,
                PlanId = entity.PlanId,
                TaskId = entity.TaskId,
                FilePath = entity.FilePath,
                FileId = entity.FileId,
                IsSuccess = entity.IsSuccess,
                Message = entity.Message,
                CreateTime = entity.CreateTime
            };
        }
    }
}
