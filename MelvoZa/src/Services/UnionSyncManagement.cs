using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using MelvoZa.Api.UnionSync.SpecifiedFilePlan;
using MelvoZa.Common;
using MelvoZa.Data.DataEntities;
using MelvoZa.Document;
using MelvoZa.Dto.Org;
using MelvoZa.FDFS;
using MelvoZa.FileAgent;
using MelvoZa.Region;
using MelvoZa.UnionSync;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace MelvoZa.Services
{
    /// <summary>
    /// Union sync: plans (scheduled jobs) that sign in at a union server (another server of this program, at the
    /// address its record holds) and put the files of a folder, or the given files, into a folder there through its
    /// union API, noting each run and each file.
    /// </summary>
    public class UnionSyncManagement : EDoc2ServiceBase, IUnionSyncManagement, IBaseManagement
    {
        private static readonly HttpClient Http = new HttpClient { Timeout = TimeSpan.FromMinutes(10) };

        private Data.DataProviderManager Data
        {
            get { return _instance.DataProviderManager; }
        }

        public int GetUnionSyncById(int syncId, out UnionSyncModel sync)
        {
            sync = Copy<UnionSyncModel>(Data.UnionSyncDataProvider.SelectByPrimaryKeys(syncId));
            return sync == null ? (int)EDocErrorCode.Unsuccessful : (int)EDocErrorCode.Success;
        }

        public int GetUnionSyncList(out List<UnionSyncModel> syncs)
        {
            syncs = Data.UnionSyncDataProvider.Select().OrderBy(s => s.SyncId).Select(Copy<UnionSyncModel>).ToList();
            return (int)EDocErrorCode.Success;
        }

        /// <summary>
        /// Adds a union server; its address is needed.
        /// </summary>
        public int AddUnionSync(string token, UnionSyncModel sync)
        {
            if (string.IsNullOrWhiteSpace(sync.SyncServer))
            {
                return (int)EDoc2ErrorCode.RequestParamsError;
            }
            Data.UnionSyncDataProvider.Insert(Copy<DmsUnionSyncDataEntity>(sync));
            return (int)EDocErrorCode.Success;
        }

        public int UpdateUnionSync(string token, UnionSyncModel sync)
        {
            if (Data.UnionSyncDataProvider.SelectByPrimaryKeys(sync.SyncId) == null)
            {
                return (int)EDocErrorCode.Unsuccessful;
            }
            Data.UnionSyncDataProvider.Update(Copy<DmsUnionSyncDataEntity>(sync));
            return (int)EDocErrorCode.Success;
        }

        public int DeleteUnionSync(string token, int syncId)
        {
            return Data.UnionSyncDataProvider.DeleteByPrimaryKeys(syncId) > 0 ? (int)EDocErrorCode.Success : (int)EDocErrorCode.Unsuccessful;
        }

        /// <summary>
        /// Adds the plan (its union server and its source folder, or its files, must exist) and its scheduled job,
        /// not yet enabled.
        /// </summary>
        public int AddUnionPlan(string token, EDoc2UnionSyncPlan plan, out int planId, out int jobId)
        {
            planId = jobId = 0;
            int result = _instance.OrgnizationManagement.GetCurrentUserInfo(token, out UserInfo user);
            if (result != (int)EDocErrorCode.Success)
            {
                return result;
            }
            if (Data.UnionSyncDataProvider.SelectByPrimaryKeys(plan.TargetSyncId) == null
                || (string.IsNullOrEmpty(plan.FileIds) && Data.DmsFolderDataProvider.SelectByPrimaryKeys(plan.SourceFolderId) == null))
            {
                return (int)EDoc2ErrorCode.RequestParamsError;
            }
            var entity = Copy<DmsUnionSyncPlanDataEntity>(plan);
            entity.CreatorAccount = user.Account;
            Data.UnionSyncPlanDataProvider.Insert(entity);
            entity.JobId = _instance.SchedulerManagement.AddJob("UnionSync " + entity.PlanId, plan.PlanName, typeof(UnionSyncJob), entity.PlanId.ToString());
            Data.UnionSyncPlanDataProvider.Update(entity);
            planId = entity.PlanId;
            jobId = entity.JobId;
            return (int)EDocErrorCode.Success;
        }

        /// <summary>
        /// Changes what the plan copies and where; its job, account and transfer settings stay.
        /// </summary>
        public int UpdateUnionPlan(string token, EDoc2UnionSyncPlan plan)
        {
            DmsUnionSyncPlanDataEntity entity = Data.UnionSyncPlanDataProvider.SelectByPrimaryKeys(plan.PlanId);
            if (entity == null)
            {
                return (int)EDocErrorCode.Unsuccessful;
            }
            DmsUnionSyncPlanDataEntity changed = Copy<DmsUnionSyncPlanDataEntity>(plan);
            changed.JobId = entity.JobId;
            changed.CreatorAccount = entity.CreatorAccount;
            changed.ThreadCount = entity.ThreadCount;
            changed.ByteSize = entity.ByteSize;
            changed.ProgressFileSize = entity.ProgressFileSize;
            Data.UnionSyncPlanDataProvider.Update(changed);
            return (int)EDocErrorCode.Success;
        }

        public int GetUnionPlanById(int planId, out EDoc2UnionSyncPlan plan)
        {
            plan = Copy<EDoc2UnionSyncPlan>(Data.UnionSyncPlanDataProvider.SelectByPrimaryKeys(planId));
            return plan == null ? (int)EDocErrorCode.Unsuccessful : (int)EDocErrorCode.Success;
        }

        /// <summary>
        /// Deletes the plan with its job, runs and logs.
        /// </summary>
        public int RemoveUnionPlan(string token, int planId)
        {
            DmsUnionSyncPlanDataEntity plan = Data.UnionSyncPlanDataProvider.SelectByPrimaryKeys(planId);
            if (plan == null)
            {
                return (int)EDocErrorCode.Unsuccessful;
            }
            Data.UnionSyncPlanDataProvider.Delete(plan);
            _instance.SchedulerManagement.RemoveJob(plan.JobId);
            foreach (DmsUnionSyncTaskDataEntity task in Data.UnionSyncTaskDataProvider.Query(t => t.PlanId == planId))
            {
                Data.UnionSyncTaskDataProvider.Delete(task);
            }
            foreach (DmsUnionSyncLogDataEntity log in Data.UnionSyncLogDataProvider.Query(l => l.PlanId == planId))
            {
                Data.UnionSyncLogDataProvider.Delete(log);
            }
            return (int)EDocErrorCode.Success;
        }

        /// <summary>
        /// A page (from 1) of the plans, with the names of their servers and folders and their schedules.
        /// </summary>
        public int GetUnionSyncPlanList(int pageNum, int pageSize, ref int totalCount, ref List<UnionSyncPlanDto> plans)
        {
            GetUnionSyncPlanList(ref plans);
            totalCount = plans.Count;
            plans = plans.Skip((pageNum - 1) * pageSize).Take(pageSize).ToList();
            return (int)EDocErrorCode.Success;
        }

        public int GetUnionSyncPlanList(ref List<UnionSyncPlanDto> plans)
        {
            plans = Data.UnionSyncPlanDataProvider.Select().OrderBy(p => p.PlanId).Select(ToDto).ToList();
            return (int)EDocErrorCode.Success;
        }

        /// <summary>
        /// The name of the folder on the union server, as its folder handler answers; empty when it does not.
        /// </summary>
        public string GetTargetFolderName(int syncId, string planFolderId)
        {
            string token = null, targetToken = null;
            GetTargetTokenBase(syncId, ref token, ref targetToken);
            JObject answer = Post(Data.UnionSyncDataProvider.SelectByPrimaryKeys(syncId).SyncServer + "/WebCore",
                new Dictionary<string, string> { { "module", "WebClient" }, { "fun", "GetFolderById" }, { "folderId", planFolderId }, { "token", targetToken } });
            return (string)answer.SelectToken("folder.name") ?? string.Empty;
        }

        public int CreateUnionSyncTask(string token, EDoc2UnionSyncTask task, out int taskId)
        {
            var entity = Copy<DmsUnionSyncTaskDataEntity>(task);
            entity.StartTime = task.StartTime == default(DateTime) ? DateTime.Now : task.StartTime;
            Data.UnionSyncTaskDataProvider.Insert(entity);
            taskId = entity.TaskId;
            return (int)EDocErrorCode.Success;
        }

        public int UpdateUnionSyncTask(string token, EDoc2UnionSyncTask task)
        {
            DmsUnionSyncTaskDataEntity entity = Data.UnionSyncTaskDataProvider.SelectByPrimaryKeys(task.TaskId);
            if (entity == null)
            {
                return (int)EDocErrorCode.Unsuccessful;
            }
            entity.TaskStatus = (int)task.TaskStatus;
            entity.EndTime = task.EndTime;
            entity.Remark = task.Remark;
            Data.UnionSyncTaskDataProvider.Update(entity);
            return (int)EDocErrorCode.Success;
        }

        public void CheckExistSyncingTask(int planId, out bool exists, out EDoc2UnionSyncTask task)
        {
            task = Tasks(planId).FirstOrDefault(t => t.TaskStatus == UnionTaskStatus.Running);
            exists = task != null;
        }

        public int GetUnionSyncTaskCountByPlanId(int planId, out int count)
        {
            count = Data.UnionSyncTaskDataProvider.QueryCount(t => t.PlanId == planId);
            return (int)EDocErrorCode.Success;
        }

        /// <summary>
        /// The plan's latest run.
        /// </summary>
        public int GetLastUnionTaskByPlanId(int planId, out EDoc2UnionSyncTask task)
        {
            task = Tasks(planId).FirstOrDefault();
            return task == null ? (int)EDocErrorCode.Unsuccessful : (int)EDocErrorCode.Success;
        }

        /// <summary>
        /// A page (from 0) of the plan's runs, the latest first.
        /// </summary>
        public int GetUnionTaskListByPlanId(int planId, int pageNum, int pageSize, out int totalCount, out List<EDoc2UnionSyncTask> tasks)
        {
            List<EDoc2UnionSyncTask> all = Tasks(planId);
            totalCount = all.Count;
            tasks = all.Skip(pageNum * pageSize).Take(pageSize).ToList();
            return (int)EDocErrorCode.Success;
        }

        /// <summary>
        /// The plan's first run.
        /// </summary>
        public int GetFirstTaskByPlanId(int planId, out EDoc2UnionSyncTask task)
        {
            task = Tasks(planId).LastOrDefault();
            return task == null ? (int)EDocErrorCode.Unsuccessful : (int)EDocErrorCode.Success;
        }

        public void GetTaskCompletedAndFailedFileCount(int taskId, out int completedCount, out int failedCount)
        {
            completedCount = Data.UnionSyncLogDataProvider.QueryCount(l => l.TaskId == taskId && l.IsSuccess);
            failedCount = Data.UnionSyncLogDataProvider.QueryCount(l => l.TaskId == taskId && !l.IsSuccess);
        }

        public int GetUnionSyncTask(int taskId, out EDoc2UnionSyncTask task)
        {
            task = Copy<EDoc2UnionSyncTask>(Data.UnionSyncTaskDataProvider.SelectByPrimaryKeys(taskId));
            return task == null ? (int)EDocErrorCode.Unsuccessful : (int)EDocErrorCode.Success;
        }

        public int CreateUnionSyncLog(string token, EDoc2UnionSyncLog log, out string logId)
        {
            var entity = Copy<DmsUnionSyncLogDataEntity>(log);
            entity.LogId = logId = Guid.NewGuid().ToString("N");
            entity.CreateTime = DateTime.Now;
            Data.UnionSyncLogDataProvider.Insert(entity);
            return (int)EDocErrorCode.Success;
        }

        public int GetLastLogByPlanId(int planId, out EDoc2UnionSyncLog log)
        {
            log = Logs(l => l.PlanId == planId).LastOrDefault();
            return log == null ? (int)EDocErrorCode.Unsuccessful : (int)EDocErrorCode.Success;
        }

        public int GetLastLogByTaskId(int taskId, out EDoc2UnionSyncLog log)
        {
            log = Logs(l => l.TaskId == taskId).LastOrDefault();
            return log == null ? (int)EDocErrorCode.Unsuccessful : (int)EDocErrorCode.Success;
        }

        /// <summary>
        /// A page (from 0; size 0: all) of the run's logs in the order they were written, then the files still in
        /// progress.
        /// </summary>
        public int GetSyncLogByTaskId(EDoc2UnionSyncLogSearch search, List<EDoc2UnionSyncLog> progressLogs, out int totalCount, out List<EDoc2UnionSyncLog> logs)
        {
            List<EDoc2UnionSyncLog> all = Logs(l => l.TaskId == search.TaskId).Concat(progressLogs ?? new List<EDoc2UnionSyncLog>()).ToList();
            totalCount = all.Count;
            logs = search.PageSize > 0 ? all.Skip(search.PageNum * search.PageSize).Take(search.PageSize).ToList() : all;
            return (int)EDocErrorCode.Success;
        }

        public int GetUnionSyncConfig(int planId, out EDoc2UnionSyncConfig config)
        {
            config = Copy<EDoc2UnionSyncConfig>(Data.UnionSyncPlanDataProvider.SelectByPrimaryKeys(planId));
            return config == null ? (int)EDocErrorCode.Unsuccessful : (int)EDocErrorCode.Success;
        }

        public int SetUnionSyncConfig(string token, EDoc2UnionSyncConfig config)
        {
            DmsUnionSyncPlanDataEntity plan = Data.UnionSyncPlanDataProvider.SelectByPrimaryKeys(config.PlanId);
            if (plan == null)
            {
                return (int)EDocErrorCode.Unsuccessful;
            }
            plan.ThreadCount = config.ThreadCount;
            plan.ByteSize = config.ByteSize;
            plan.ProgressFileSize = config.ProgressFileSize;
            Data.UnionSyncPlanDataProvider.Update(plan);
            return (int)EDocErrorCode.Success;
        }

        /// <summary>
        /// Signs in at the union server with its account; the token it gives, else none.
        /// </summary>
        public void GetTargetTokenBase(int syncId, ref string token, ref string targetToken)
        {
            DmsUnionSyncDataEntity sync = Data.UnionSyncDataProvider.SelectByPrimaryKeys(syncId);
            HttpResponseMessage response = Http.PostAsync(sync.SyncServer + "/WebCore/Login", new FormUrlEncodedContent(new Dictionary<string, string>
            {
                { "account", sync.ServerUserName }, { "password", sync.ServerPwd }
            })).Result;
            targetToken = JsonConvert.DeserializeObject<string>(response.Content.ReadAsStringAsync().Result);
        }

        /// <summary>
        /// Whether the folder is one of the plans' folders or inside one.
        /// </summary>
        public int CheckFolderIsContain(int folderId, string planFolderIds, out bool isContains)
        {
            isContains = false;
            int result = _instance.DocumentManagement.GetFolderById(folderId, out IEDoc2Folder folder);
            if (result != (int)EDocErrorCode.Success)
            {
                return result;
            }
            isContains = planFolderIds.Split(',').Select(id => int.TryParse(id, out int planFolderId) ? planFolderId : 0)
                .Any(id => id > 0 && _instance.DocumentManagement.GetFolderById(id, out IEDoc2Folder planFolder) == (int)EDocErrorCode.Success
                    && (folder.FolderPath + "\\").StartsWith(planFolder.FolderPath.TrimEnd('\\') + "\\"));
            return (int)EDocErrorCode.Success;
        }

        /// <summary>
        /// Adds a plan that copies the given files and starts its run in the background; the run it started.
        /// </summary>
        public int CreateAndTriggerSpecifiedFilePlan(string token, SpecifiedFileSyncParameter parameter, out EDoc2UnionSyncTask task)
        {
            task = null;
            var plan = new EDoc2UnionSyncPlan
            {
                PlanName = parameter.PlanName,
                TargetSyncId = parameter.TargetSyncId,
                TargetFolderId = parameter.TargetFolderId,
                UpdateStrategy = parameter.UpdateStrategy,
                FileIds = string.Join(",", parameter.FileIds)
            };
            int result = AddUnionPlan(token, plan, out int planId, out _);
            if (result != (int)EDocErrorCode.Success)
            {
                return result;
            }
            task = new EDoc2UnionSyncTask { PlanId = planId, TaskStatus = UnionTaskStatus.Running };
            CreateUnionSyncTask(token, task, out int taskId);
            task.TaskId = taskId;
            System.Threading.Tasks.Task.Run(() => RunUnionSyncPlan(planId, taskId));
            return (int)EDocErrorCode.Success;
        }

        /// <summary>
        /// Runs the plan (in the given run, or a new one): puts the current version of each of its files into the
        /// target folder of the union server.
        /// </summary>
        public int RunUnionSyncPlan(int planId, int taskId)
        {
            DmsUnionSyncPlanDataEntity plan = Data.UnionSyncPlanDataProvider.SelectByPrimaryKeys(planId);
            if (plan == null)
            {
                return (int)EDocErrorCode.Unsuccessful;
            }
            if (taskId == 0)
            {
                CreateUnionSyncTask(null, new EDoc2UnionSyncTask { PlanId = planId, TaskStatus = UnionTaskStatus.Running }, out taskId);
            }
            DmsUnionSyncTaskDataEntity task = Data.UnionSyncTaskDataProvider.SelectByPrimaryKeys(taskId);
            try
            {
                string server = Data.UnionSyncDataProvider.SelectByPrimaryKeys(plan.TargetSyncId).SyncServer;
                string token = null, targetToken = null;
                GetTargetTokenBase(plan.TargetSyncId, ref token, ref targetToken);
                _instance.OrgnizationManagement.ImpersonateByLoginName(plan.CreatorAccount, string.Empty, new AccessToken().GetAccessToken(), out token);
                List<IEDoc2File> files = new List<IEDoc2File>();
                if (string.IsNullOrEmpty(plan.FileIds))
                {
                    _instance.DocumentManagement.GetChildFileList(token, plan.SourceFolderId, out files);
                }
                foreach (string fileId in (plan.FileIds ?? string.Empty).Split(',', StringSplitOptions.RemoveEmptyEntries))
                {
                    if (_instance.DocumentManagement.GetFileById(int.Parse(fileId), out IEDoc2File file) == (int)EDocErrorCode.Success)
                    {
                        files.Add(file);
                    }
                    else
                    {
                        CreateUnionSyncLog(null, new EDoc2UnionSyncLog { PlanId = planId, TaskId = taskId, ObjectId = fileId, Message = "file not found" }, out _);
                    }
                }
                IFileAgent fileAgent = FileAgentBase.Create(FA.FAInstance, _instance);
                foreach (IEDoc2File file in files)
                {
                    var log = new EDoc2UnionSyncLog { PlanId = planId, TaskId = taskId, ObjectId = file.FileId.ToString(), ObjectName = file.FileName };
                    try
                    {
                        _instance.FDFSManagement.GetFileStorageInfo(file.FileCurVerId, RegionConfig.CurrentRegionId, out EDoc2FileStorageInfo stored);
                        using (Stream content = fileAgent.OpenReadAsync(stored.StorageId, stored.StoragePath).Result)
                        {
                            string url = $"{server}/union?token={Uri.EscapeDataString(targetToken ?? string.Empty)}&folderId={plan.TargetFolderId}&fileName={Uri.EscapeDataString(file.FileName)}&fileSize={stored.FileSize}&updateStrategy={plan.UpdateStrategy}";
                            var answer = JsonConvert.DeserializeObject<UnionSyncResponse>(Http.PutAsync(url, new StreamContent(content)).Result.Content.ReadAsStringAsync().Result);
                            log.IsSuccess = answer.ErrorCode == 0;
                            log.Message = answer.ErrorMsg;
                        }
                    }
                    catch (Exception ex)
                    {
                        log.Message = ex.Message;
                    }
                    CreateUnionSyncLog(null, log, out _);
                }
                task.TaskStatus = (int)UnionTaskStatus.Finished;
            }
            catch (Exception ex)
            {
                task.TaskStatus = (int)UnionTaskStatus.Failed;
                task.Remark = ex.Message;
            }
            task.EndTime = DateTime.Now;
            Data.UnionSyncTaskDataProvider.Update(task);
            return task.TaskStatus == (int)UnionTaskStatus.Finished ? (int)EDocErrorCode.Success : (int)EDocErrorCode.Unsuccessful;
        }

        private UnionSyncPlanDto ToDto(DmsUnionSyncPlanDataEntity plan)
        {
            var dto = Copy<UnionSyncPlanDto>(plan);
            DmsUnionSyncDataEntity source = Data.UnionSyncDataProvider.SelectByPrimaryKeys(plan.SourceSyncId);
            DmsUnionSyncDataEntity target = Data.UnionSyncDataProvider.SelectByPrimaryKeys(plan.TargetSyncId);
            dto.SourceUnionSyncName = source?.ServerName;
            dto.SourceUnionSyncServer = source?.SyncServer;
            dto.TargetUnionSyncName = target?.ServerName;
            dto.TargetUnionSyncServer = target?.SyncServer;
            dto.SourceFolderName = Data.DmsFolderDataProvider.SelectByPrimaryKeys(plan.SourceFolderId)?.FolderName;
            _instance.SchedulerManagement.GetSchedulerByJobId(plan.JobId, out DmsCronPlanDataEntity scheduler);
            dto.IsEnabled = scheduler?.IsEnabled ?? false;
            dto.JobCron = scheduler?.JobCron;
            return dto;
        }

        private List<EDoc2UnionSyncTask> Tasks(int planId)
        {
            return Data.UnionSyncTaskDataProvider.Query(t => t.PlanId == planId).OrderByDescending(t => t.TaskId).Select(Copy<EDoc2UnionSyncTask>).ToList();
        }

        private List<EDoc2UnionSyncLog> Logs(System.Linq.Expressions.Expression<Func<DmsUnionSyncLogDataEntity, bool>> predicate)
        {
            return Data.UnionSyncLogDataProvider.Query(predicate).OrderBy(l => l.CreateTime).Select(Copy<EDoc2UnionSyncLog>).ToList();
        }

        private static JObject Post(string url, Dictionary<string, string> form)
        {
            return JObject.Parse(Http.PostAsync(url, new FormUrlEncodedContent(form)).Result.Content.ReadAsStringAsync().Result);
        }

        /// <summary>
        /// A record as another type with the same property names (null for null).
        /// </summary>
        private static T Copy<T>(object source)
        {
            return source == null ? default(T) : JsonConvert.DeserializeObject<T>(JsonConvert.SerializeObject(source));
        }
    }
}
