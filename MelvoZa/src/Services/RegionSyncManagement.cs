using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using MelvoZa.Common;
using MelvoZa.Data.DataEntities;
using MelvoZa.Dto.Org;
using MelvoZa.FDFS;
using MelvoZa.FileAgent;
using MelvoZa.RegionSync;
using MelvoZa.RuleStorageService;
using MelvoZa.Scheduler;

namespace MelvoZa.Services
{
    /// <summary>
    /// Region synchronisation plans: each is a scheduled job (a cron plan whose one task runs the plan) that copies the
    /// versions stored in the source region and missing from the target region into the target region's storage,
    /// through the file agent, noting each run and each version.
    /// </summary>
    public class RegionSyncManagement : EDoc2ServiceBase, IRegionSyncManagement, IBaseManagement
    {
        private const int RegionNotFound = 3001;

        private Data.DataProviderManager Data
        {
            get { return _instance.DataProviderManager; }
        }

        /// <summary>
        /// Adds a plan that copies the one version from the source region to the target region, and runs it now.
        /// </summary>
        public int CreateAndTriggerPassivePlan(string token, int fileVerId, int targetRegionId, int sourceRegionId)
        {
            var plan = new EDoc2RegionSyncPlan { PlanName = "Passive " + fileVerId, FileVerId = fileVerId, SourceRegionId = sourceRegionId, TargetRegionId = targetRegionId, JobType = JobType.BackStage };
            int result = AddRegionPlan(token, plan, out _, out int jobId);
            return result != (int)EDocErrorCode.Success ? result : _instance.SchedulerManagement.TriggerScheduler(jobId, token);
        }

        /// <summary>
        /// Adds the plan (both regions must exist) and its scheduled job, not yet enabled.
        /// </summary>
        public int AddRegionPlan(string token, EDoc2RegionSyncPlan plan, out int planId, out int jobId)
        {
            planId = jobId = 0;
            int result = _instance.OrgnizationManagement.GetCurrentUserInfo(token, out UserInfo user);
            if (result != (int)EDocErrorCode.Success)
            {
                return result;
            }
            if (Data.RegionDataProvider.SelectByPrimaryKeys(plan.SourceRegionId) == null || Data.RegionDataProvider.SelectByPrimaryKeys(plan.TargetRegionId) == null)
            {
                return RegionNotFound;
            }
            var entity = new DmsRegionSyncPlanDataEntity { CreatorAccount = user.Account, CreateTime = DateTime.Now };
            CopyPlan(plan, entity);
            Data.RegionSyncPlanDataProvider.Insert(entity);
            entity.JobId = _instance.SchedulerManagement.AddJob("RegionSync " + entity.PlanId, plan.PlanName, typeof(RegionSyncJob), entity.PlanId.ToString());
            Data.RegionSyncPlanDataProvider.Update(entity);
            planId = entity.PlanId;
            jobId = entity.JobId;
            return (int)EDocErrorCode.Success;
        }

        public int GetRegionPlanById(int planId, out EDoc2RegionSyncPlan plan)
        {
            DmsRegionSyncPlanDataEntity entity = Data.RegionSyncPlanDataProvider.SelectByPrimaryKeys(planId);
            plan = entity == null ? null : ToPlan(entity);
            return entity == null ? (int)EDocErrorCode.Unsuccessful : (int)EDocErrorCode.Success;
        }

        public int UpdateRegionPlan(string token, EDoc2RegionSyncPlan plan)
        {
            DmsRegionSyncPlanDataEntity entity = Data.RegionSyncPlanDataProvider.SelectByPrimaryKeys(plan.PlanId);
            if (entity == null)
            {
                return (int)EDocErrorCode.Unsuccessful;
            }
            CopyPlan(plan, entity);
            Data.RegionSyncPlanDataProvider.Update(entity);
            return (int)EDocErrorCode.Success;
        }

        /// <summary>
        /// Deletes the plan with its job, runs and logs.
        /// </summary>
        public int RemoveRegionPlan(string token, int planId)
        {
            DmsRegionSyncPlanDataEntity plan = Data.RegionSyncPlanDataProvider.SelectByPrimaryKeys(planId);
            if (plan == null)
            {
                return (int)EDocErrorCode.Unsuccessful;
            }
            Data.RegionSyncPlanDataProvider.Delete(plan);
            _instance.SchedulerManagement.RemoveJob(plan.JobId);
            foreach (DmsRegionSyncTaskDataEntity task in Data.RegionSyncTaskDataProvider.Query(t => t.PlanId == planId))
            {
                Data.RegionSyncTaskDataProvider.Delete(task);
            }
            foreach (DmsRegionSyncLogDataEntity log in Data.RegionSyncLogDataProvider.Query(l => l.PlanId == planId))
            {
                Data.RegionSyncLogDataProvider.Delete(log);
            }
            return (int)EDocErrorCode.Success;
        }

        /// <summary>
        /// A page (from 0; size 0: all) of the plans.
        /// </summary>
        public int GetRegionSyncPlanList(int pageNum, int pageSize, out int totalCount, out List<EDoc2RegionSyncPlan> plans)
        {
            plans = Page(Data.RegionSyncPlanDataProvider.Select().OrderBy(p => p.PlanId).Select(ToPlan).ToList(), pageNum, pageSize, out totalCount);
            return (int)EDocErrorCode.Success;
        }

        public int AddRegionSyncTask(string token, EDoc2RegionSyncTask task, out int taskId)
        {
            var entity = new DmsRegionSyncTaskDataEntity { StartTime = task.StartTime == default(DateTime) ? DateTime.Now : task.StartTime };
            CopyTask(task, entity);
            Data.RegionSyncTaskDataProvider.Insert(entity);
            taskId = entity.TaskId;
            return (int)EDocErrorCode.Success;
        }

        public int UpdateRegionSyncTask(string token, EDoc2RegionSyncTask task)
        {
            DmsRegionSyncTaskDataEntity entity = Data.RegionSyncTaskDataProvider.SelectByPrimaryKeys(task.TaskId);
            if (entity == null)
            {
                return (int)EDocErrorCode.Unsuccessful;
            }
            CopyTask(task, entity);
            Data.RegionSyncTaskDataProvider.Update(entity);
            return (int)EDocErrorCode.Success;
        }

        public void CheckExistSyncingTask(int planId, out bool exists, out EDoc2RegionSyncTask task)
        {
            task = Tasks(planId).FirstOrDefault(t => t.Status == EDoc2RegionSyncTask.Running);
            exists = task != null;
        }

        /// <summary>
        /// The plan's latest run.
        /// </summary>
        public int GetLastRegionTaskByPlanId(int planId, out EDoc2RegionSyncTask task)
        {
            task = Tasks(planId).FirstOrDefault();
            return task == null ? (int)EDocErrorCode.Unsuccessful : (int)EDocErrorCode.Success;
        }

        /// <summary>
        /// The plan's first run.
        /// </summary>
        public int GetFirstTaskByPlanId(int planId, out EDoc2RegionSyncTask task)
        {
            task = Tasks(planId).LastOrDefault();
            return task == null ? (int)EDocErrorCode.Unsuccessful : (int)EDocErrorCode.Success;
        }

        /// <summary>
        /// A page (from 0) of the plan's runs, the latest first.
        /// </summary>
        public int GetRegionTaskListByPlanId(int planId, int pageNum, int pageSize, out int totalCount, out List<EDoc2RegionSyncTask> tasks)
        {
            tasks = Page(Tasks(planId), pageNum, pageSize, out totalCount);
            return (int)EDocErrorCode.Success;
        }

        public void GetTaskCompletedAndFailedFileCount(int taskId, out int completedCount, out int failedCount)
        {
            int ok = (int)RegionSyncLogStatus.Ok;
            completedCount = Data.RegionSyncLogDataProvider.QueryCount(l => l.TaskId == taskId && l.SyncStatus == ok);
            failedCount = Data.RegionSyncLogDataProvider.QueryCount(l => l.TaskId == taskId && l.SyncStatus != ok);
        }

        public int AddRegionSyncLog(string token, EDoc2RegionSyncLog log, out int logId)
        {
            var entity = new DmsRegionSyncLogDataEntity
            {
                PlanId = log.PlanId,
                TaskId = log.TaskId,
                FileVerId = log.FileVerId,
                ObjectName = log.ObjectName,
                SyncStatus = (int)log.SyncStatus,
                Message = log.Message,
                CreateTime = DateTime.Now
            };
            Data.RegionSyncLogDataProvider.Insert(entity);
            logId = entity.LogId;
            return (int)EDocErrorCode.Success;
        }

        public int GetLastLogByPlanId(int planId, out EDoc2RegionSyncLog log)
        {
            log = Data.RegionSyncLogDataProvider.Query(l => l.PlanId == planId).OrderByDescending(l => l.LogId).Select(ToLog).FirstOrDefault();
            return log == null ? (int)EDocErrorCode.Unsuccessful : (int)EDocErrorCode.Success;
        }

        public int GetLastLogByTaskId(int taskId, out EDoc2RegionSyncLog log)
        {
            log = Data.RegionSyncLogDataProvider.Query(l => l.TaskId == taskId).OrderByDescending(l => l.LogId).Select(ToLog).FirstOrDefault();
            return log == null ? (int)EDocErrorCode.Unsuccessful : (int)EDocErrorCode.Success;
        }

        /// <summary>
        /// A page (from 0) of the run's logs in the order they were written.
        /// </summary>
        public int GetSyncLogByTaskId(Edoc2RegionLogSearch search, out int totalCount, out List<EDoc2RegionSyncLog> logs)
        {
            logs = Page(Data.RegionSyncLogDataProvider.Query(l => l.TaskId == search.TaskId).OrderBy(l => l.LogId).Select(ToLog)
                .Where(l => search.SyncStatus == null || l.SyncStatus == search.SyncStatus.Value).ToList(), search.PageNum, search.PageSize, out totalCount);
            return (int)EDocErrorCode.Success;
        }

        /// <summary>
        /// Runs the plan: copies the versions after its last one (or its one version) stored in the source region and
        /// missing from the target region to the storage the target region's rule picks, then notes the last one.
        /// </summary>
        public int RunRegionSyncPlan(int planId)
        {
            DmsRegionSyncPlanDataEntity plan = Data.RegionSyncPlanDataProvider.SelectByPrimaryKeys(planId);
            if (plan == null)
            {
                return (int)EDocErrorCode.Unsuccessful;
            }
            AddRegionSyncTask(null, new EDoc2RegionSyncTask { PlanId = planId, Status = EDoc2RegionSyncTask.Running }, out int taskId);
            DmsRegionSyncTaskDataEntity task = Data.RegionSyncTaskDataProvider.SelectByPrimaryKeys(taskId);
            try
            {
                _instance.FDFSManagement.GetFileStorageByRegionId(planId, plan.SourceRegionId, plan.TargetRegionId, int.MaxValue, 1, plan.FileVerId > 0 ? plan.FileVerId - 1 : plan.EndFileVerId, out _, out List<EDoc2FileStorageInfo> files);
                IFileAgent fileAgent = FileAgentBase.Create(FA.FAInstance, _instance);
                foreach (EDoc2FileStorageInfo file in files.Where(f => plan.FileVerId == 0 || f.FileVerId == plan.FileVerId))
                {
                    var log = new EDoc2RegionSyncLog { PlanId = planId, TaskId = taskId, FileVerId = file.FileVerId, ObjectName = file.StoragePath };
                    try
                    {
                        _instance.RuleStorageManagement.GetRegionStorageRuleResult(plan.TargetRegionId, file.FileSize, FileStorageType.FILE_DATA, out RegionStorageRuleResult rule);
                        var target = new FAInput(file.FileVerId, FileStorageType.FILE_DATA, new RuleStorageResult { RegionId = plan.TargetRegionId, StorageId = rule.StorageId, StoragePlatform = rule.StoragePlatform }, null);
                        using (Stream source = fileAgent.OpenReadAsync(file.StorageId, file.StoragePath).Result)
                        {
                            fileAgent.WriteFileAsync(null, plan.TargetRegionId, target, source).Wait();
                        }
                    }
                    catch (Exception ex)
                    {
                        log.SyncStatus = RegionSyncLogStatus.Failed;
                        log.Message = ex.Message;
                    }
                    AddRegionSyncLog(null, log, out _);
                    plan.EndFileVerId = Math.Max(plan.EndFileVerId, file.FileVerId);
                }
                Data.RegionSyncPlanDataProvider.Update(plan);
                task.Status = EDoc2RegionSyncTask.Finished;
            }
            catch (Exception ex)
            {
                task.Status = EDoc2RegionSyncTask.Failed;
                task.Remark = ex.Message;
            }
            task.EndTime = DateTime.Now;
            Data.RegionSyncTaskDataProvider.Update(task);
            return task.Status == EDoc2RegionSyncTask.Finished ? (int)EDocErrorCode.Success : (int)EDocErrorCode.Unsuccessful;
        }

        private List<EDoc2RegionSyncTask> Tasks(int planId)
        {
            return Data.RegionSyncTaskDataProvider.Query(t => t.PlanId == planId).OrderByDescending(t => t.TaskId)
                .Select(t => new EDoc2RegionSyncTask { TaskId = t.TaskId, PlanId = t.PlanId, Status = t.Status, StartTime = t.StartTime, EndTime = t.EndTime, Remark = t.Remark })
                .ToList();
        }

        private static List<T> Page<T>(List<T> all, int pageNum, int pageSize, out int totalCount)
        {
            totalCount = all.Count;
            return pageSize > 0 ? all.Skip(pageNum * pageSize).Take(pageSize).ToList() : all;
        }

        private static void CopyPlan(EDoc2RegionSyncPlan plan, DmsRegionSyncPlanDataEntity entity)
        {
            entity.PlanName = plan.PlanName;
            entity.JobType = (int)plan.JobType;
            entity.SourceRegionId = plan.SourceRegionId;
            entity.TargetRegionId = plan.TargetRegionId;
            entity.EndFileVerId = plan.EndFileVerId;
            entity.FileVerId = plan.FileVerId;
        }

        private static void CopyTask(EDoc2RegionSyncTask task, DmsRegionSyncTaskDataEntity entity)
        {
            entity.PlanId = task.PlanId;
            entity.Status = task.Status;
            entity.EndTime = task.EndTime;
            entity.Remark = task.Remark;
        }

        private static EDoc2RegionSyncPlan ToPlan(DmsRegionSyncPlanDataEntity entity)
        {
            return new EDoc2RegionSyncPlan
            {
                PlanId = entity.PlanId,
                PlanName = entity.PlanName,
                JobId = entity.JobId,
                JobType = (JobType)entity.JobType,
                SourceRegionId = entity.SourceRegionId,
                TargetRegionId = entity.TargetRegionId,
                EndFileVerId = entity.EndFileVerId,
                FileVerId = entity.FileVerId,
                CreatorAccount = entity.CreatorAccount,
                CreateTime = entity.CreateTime
            };
        }

        private static EDoc2RegionSyncLog ToLog(DmsRegionSyncLogDataEntity entity)
        {
            return new EDoc2RegionSyncLog
            {
                LogId = entity.LogId,
                PlanId = entity.PlanId,
                TaskId = entity.TaskId,
                FileVerId = entity.FileVerId,
                ObjectName = entity.ObjectName,
                SyncStatus = (RegionSyncLogStatus)entity.SyncStatus,
                Message = entity.Message,
                CreateTime = entity.CreateTime
            };
        }
    }
}
