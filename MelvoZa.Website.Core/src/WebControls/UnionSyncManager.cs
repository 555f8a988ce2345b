/*
 * Exposes union-sync administration as request handlers that each read form values, call the
 * WebsiteUtility.Instance services (UnionSyncManagement, SchedulerManagement, DocumentManagement)
 * and write their answer into the caller's result dictionary. The handlers cover sync server
 * records, sync plans, the tasks and logs a plan produces, the Quartz cron schedule behind each
 * plan, per-plan transfer settings and specified-file runs. SaveFileSyncProgress,
 * CreateUnionSyncLog, UpdateUnionSyncTask and GetSyncLogLogByTaskId share state through the static
 * UnionSyncProgress store. Progress is saved there, merged into log queries, and cleared once a
 * log is written or a task leaves the running status. Most handlers report outcome as a numeric
 * "result" code, and many of them answer 7 when an exception is caught. Two private helpers
 * compute cron fire times and fetch the target-server token.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using MelvoZa.Form.Data;
using Quartz;
using MelvoZa.Api.UnionSync.SpecifiedFilePlan;
using MelvoZa.UnionSync;
using MelvoZa.Scheduler;
using MelvoZa.Document;
using MelvoZa.Package.Log;
using MelvoZa.Website.Core.UnionSync;

namespace MelvoZa.Website.WebControls
{
    /// <summary>
    /// Every handler takes the response dictionary from its caller and only adds entries to it.
    /// Handlers that use Add throw if a key is already present, while those using the indexer
    /// overwrite it.
    /// </summary>
    public class UnionSyncManager : RichClientControl
    {
        protected void GetUnionSync(Dictionary<string, object> result)
        {
            // A missing syncId falls back to 0, which is still passed on to the lookup.
            int syncId = PageHelper.GetFormValue("syncId", 0);
            UnionSyncModel sync;
            // The sync record comes back through the out parameter; both the code and the record
            // are returned even when the lookup fails, so "data" may be null.
            int ret = WebsiteUtility.Instance.UnionSyncManagement.GetUnionSyncById(syncId, out sync);

            result.Add("result", ret);
            result.Add("data", sync);
        }

        protected void GetUnionSyncList(Dictionary<string, object> result)
        {
            List<UnionSyncModel> lst;
            int ret = WebsiteUtility.Instance.UnionSyncManagement.GetUnionSyncList(out lst);

            result.Add("result", ret);
            result.Add("data", lst);
        }

        protected void AddUnionSync(Dictionary<string, object> result)
        {
            // The current user's token is passed to the service so the change is made on behalf of
            // the signed-in user.
            string userToken = WebsiteUtility.CurrentUserToken;
            try
            {
                // The whole sync record arrives as one JSON string in the "data" form field;
                // malformed JSON or a missing field throws here and is answered with 7 by the
                // catch below.
                UnionSyncModel model = JsonConvert.DeserializeObject<UnionSyncModel>(PageHelper.GetFormValue("data").ToString());
                int ret = WebsiteUtility.Instance.UnionSyncManagement.AddUnionSync(userToken, model);

                result.Add("result", ret);
            }
            catch (Exception)
            {
                result.Add("result", 7);
            }
        }

        protected void UpdateUnionSync(Dictionary<string, object> result)
        {
            string userToken = WebsiteUtility.CurrentUserToken;
            try
            {
                // Same JSON shape as AddUnionSync; the service identifies the record to update
                // from the deserialized model itself.
                UnionSyncModel model = JsonConvert.DeserializeObject<UnionSyncModel>(PageHelper.GetFormValue("data").ToString());
                int ret = WebsiteUtility.Instance.UnionSyncManagement.UpdateUnionSync(userToken, model);

                result.Add("result", ret);
            }
            catch (Exception)
            {
                result.Add("result", 7);
            }
        }

        protected void DeleteUnionSync(Dictionary<string, object> result)
        {
            string userToken = WebsiteUtility.CurrentUserToken;
            // A missing syncId becomes 0 and is still handed to DeleteUnionSync; no local check
            // rejects it.
            int syncId = PageHelper.GetFormValue("syncId", 0);

            try
            {
                int ret = WebsiteUtility.Instance.UnionSyncManagement.DeleteUnionSync(userToken, syncId);

                result.Add("result", ret);
            }
            catch (Exception)
            {
                result.Add("result", 7);
            }
        }

        protected void CreateUnionSyncPlan(Dictionary<string, object> result)
        {
            string userToken = WebsiteUtility.CurrentUserToken;
            // The plan is read as JSON from "jsonUnionSyncPlan"; a missing field makes the
            // ToString call below throw, which lands in the catch.
            string jsonModel = PageHelper.GetFormValue("jsonUnionSyncPlan");
            try
            {
                EDoc2UnionSyncPlan model = JsonConvert.DeserializeObject<EDoc2UnionSyncPlan>(jsonModel.ToString());
                // 统一设置计划的作业类型为 普通的雪花迁移 作业类型
                model.JobType = JobType.PlanningUnionSync;

                int planId;
                int jobId;
                // The service creates the plan and its scheduler job together and returns both
                // identifiers, which the client needs for the later scheduler calls
                // (EnabledScheduler, UpdateScheduler, InstantOperation) that take a jobId.
                int ret = WebsiteUtility.Instance.UnionSyncManagement.AddUnionPlan(userToken, model, out planId, out jobId);

                result.Add("result", ret);
                result.Add("planId", planId);
                result.Add("jobId", jobId);
            }
            catch (Exception ex)
            {
                // Only the exception message is logged, not the stack trace; the client still sees
                // just code 7.
                LogManager.Error("CreateUnionSyncPlan", ex.Message);
                result.Add("result", 7);
            }
        }

        protected void UpdateUnionSyncPlan(Dictionary<string, object> result)
        {
            string userToken = WebsiteUtility.CurrentUserToken;
            string jsonModel = PageHelper.GetFormValue("jsonUnionSyncPlan");
            try
            {
                // Unlike CreateUnionSyncPlan, the JobType sent by the client is kept as it is
                // here.
                EDoc2UnionSyncPlan model = JsonConvert.DeserializeObject<EDoc2UnionSyncPlan>(jsonModel.ToString());

                int ret = WebsiteUtility.Instance.UnionSyncManagement.UpdateUnionPlan(userToken, model);

                result.Add("result", ret);
            }
            catch (Exception)
            {
                result.Add("result", 7);
            }
        }

        #region 更新计划的最后的迁移操作标识
        protected void UpdateUnionPlanEndOperateId(Dictionary<string, object> result)
        {
            string userToken = WebsiteUtility.CurrentUserToken;
            string endOperateId = PageHelper.GetFormValue("operateId", string.Empty);
            int planId = PageHelper.GetFormValue("planId", 0);

            // Both an empty operation id and a planId of 0 (including when the field is absent)
            // are rejected with 7 before any lookup is made.
            if (endOperateId == "" || planId == 0)
            {
                result["result"] = 7;
                return;
            }
            try
            {
                EDoc2UnionSyncPlan model;
                // The update is a read-modify-write: the stored plan is loaded, only
                // EndOperationId is changed, and the whole plan is written back, so every other
                // field keeps its stored value.
                var ret = WebsiteUtility.Instance.UnionSyncManagement.GetUnionPlanById(planId, out model);
                if (model != null)
                {
                    model.EndOperationId = endOperateId;

                    ret = WebsiteUtility.Instance.UnionSyncManagement.UpdateUnionPlan(userToken, model);

                    result["result"] = ret;
                    return;
                }

                // Reached when the plan lookup returned no model; the lookup's own code is not
                // reported, only 7.
                result["result"] = 7;
            }
            catch (Exception)
            {
                result["result"] = 7;
            }
        }
        #endregion

        protected void RemoveUnionSyncPlan(Dictionary<string, object> result)
        {
            string userToken = WebsiteUtility.CurrentUserToken;
            // planId defaults to 0 when absent and is passed to RemoveUnionPlan unchanged.
            int planId = PageHelper.GetFormValue("planId", 0);

            try
            {
                int ret = WebsiteUtility.Instance.UnionSyncManagement.RemoveUnionPlan(userToken, planId);

                result.Add("result", ret);
            }
            catch (Exception)
            {
                result.Add("result", 7);
            }
        }

        protected void GetAllUnionSyncPlan(Dictionary<string, object> result = null)
        {
            try
            {
                // Paging is used only when both pageNum and pageSize are positive; if either is 0
                // or missing the full list is loaded instead. For example, pageNum 2 and pageSize
                // 10 asks for the second page of ten, while pageNum 2 with pageSize 0 returns all
                // plans.
                int pageNum = PageHelper.GetFormValue("pageNum", 0);
                int pageSize = PageHelper.GetFormValue("pageSize", 0);
                int ret = 0;

                List<UnionSyncPlanDto> plans = new List<UnionSyncPlanDto>();
                int totalCount = 0;
                if (pageNum > 0 && pageSize > 0)
                {
                    WebsiteUtility.Instance.UnionSyncManagement.GetUnionSyncPlanList(pageNum, pageSize,ref totalCount, ref plans);
                }
                else
                {
                    WebsiteUtility.Instance.UnionSyncManagement.GetUnionSyncPlanList(ref plans);
                    // Without paging the total is simply the number of plans returned, so the
                    // client can use "totalCount" the same way in both modes.
                    totalCount = plans.Count;
                }

                result.Add("result", ret);
                if (ret == 0)
                {
                    // An empty list is returned as is without attempting any fire-time
                    // calculation.
                    if (plans.Count < 1)
                    {
                        result.Add("plans", plans);
                        result.Add("totalCount", totalCount);
                        return;
                    }

                    //计算下一次触发时间
                    plans.ForEach(x => {
                        string nextFireTime = string.Empty;
                        if (!string.IsNullOrEmpty(x.JobCron))
                        {
                            List<string> list;
                            // Asks for exactly one upcoming fire time in minute precision. An
                            // invalid cron makes the helper return an error code with an empty
                            // list, which turns into an empty next-fire-time string rather than a
                            // failure of the whole listing.
                            GetTaskFireTimeBase(x.JobCron, 1, out list, "yyyy-MM-dd HH:mm");
                            nextFireTime = list.Count > 0 ? list[0] : "";
                        }
                        x.UnionSyncNextFireTime = nextFireTime;
                    });

                    result.Add("plans", plans);
                    result.Add("totalCount", totalCount);
                }
            }
            catch (Exception)
            {
                result.Add("result", 7);
            }
        }

        protected void GetUnionSyncPlan(Dictionary<string, object> result)
        {
            string userToken = WebsiteUtility.CurrentUserToken;

            int planId = PageHelper.GetFormValue("planId", 0);

            try
            {
                EDoc2UnionSyncPlan plan = null;

                // The response "result" carries only this plan lookup's code; the later lookups
                // reuse ret but their codes are not written into the response.
                int ret = WebsiteUtility.Instance.UnionSyncManagement.GetUnionPlanById(planId, out plan);

                result["result"] = ret;
                if (plan != null)
                {
                    UnionSyncModel sourceSync;
                    // Each related lookup (source and target sync, both folders, the scheduler)
                    // only affects the fields it feeds; a lookup that yields null leaves the
                    // corresponding DTO fields empty or false instead of failing the request.
                    ret = WebsiteUtility.Instance.UnionSyncManagement.GetUnionSyncById(plan.SourceSyncId, out sourceSync);

                    UnionSyncModel targetSync;
                    ret = WebsiteUtility.Instance.UnionSyncManagement.GetUnionSyncById(plan.TargetSyncId, out targetSync);

                    IEDoc2Folder sourceFolder;
                    ret = WebsiteUtility.Instance.DocumentManagement.GetFolderById(plan.SourceFolderId, out sourceFolder);

                    IEDoc2Folder targetFolder;
                    ret = WebsiteUtility.Instance.DocumentManagement.GetFolderById(plan.TargetFolderId, out targetFolder);

                    EDoc2Scheduler scheduler;
                    ret = WebsiteUtility.Instance.SchedulerManagement.GetSchedulerByJobId(plan.JobId, out scheduler);

                    string sourceFolderRelativePath = string.Empty;
                    if (sourceFolder != null)
                    {
                        // Only the source folder's relative path is computed. One trailing
                        // backslash is trimmed, for example "Docs\Reports\" becomes
                        // "Docs\Reports".
                        ret = WebsiteUtility.Instance.EDoc2FolderManagement.GetRelativePath(sourceFolder.FolderPath, out sourceFolderRelativePath);
                        if (sourceFolderRelativePath.EndsWith("\\"))
                        {
                            sourceFolderRelativePath = sourceFolderRelativePath.Substring(0, sourceFolderRelativePath.Length - 1);
                        }
                    }
                    // The DTO merges the stored plan with display data from its sync servers,
                    // folders and scheduler. TargetUnionSyncServerPwd is always sent as an empty
                    // string.
                    result.Add("data", new UnionSyncPlanDto()
                    {
                        DeleteStrategy = plan.DeleteStrategy,
                        EndOperationId = plan.EndOperationId,
                        JobId = plan.JobId,
                        PlanId = plan.PlanId,
                        PlanName = plan.PlanName,
                        SourceFolderId = plan.SourceFolderId,
                        SourceFolderRelativePath = sourceFolderRelativePath,
                        SourceSyncId = plan.SourceSyncId,
                        TargetFolderId = plan.TargetFolderId,
                        TargetSyncId = plan.TargetSyncId,
                        UpdateStrategy = plan.UpdateStrategy,
                        SourceUnionSyncName = sourceSync == null ? "" : sourceSync.ServerName,
                        SourceUnionSyncServer = sourceSync == null ? "" : sourceSync.SyncServer,
                        TargetUnionSyncName = targetSync == null ? "" : targetSync.ServerName,
                        TargetUnionSyncServer = targetSync == null ? "" : targetSync.SyncServer,
                        TargetUnionSyncUserName = targetSync == null ? "" : targetSync.ServerUserName,
                        TargetUnionSyncServerPwd = "",
                        SourceFolderName = sourceFolder == null ? "" : sourceFolder.FolderName,
                        TargetFolderName = targetFolder == null ? "" : targetFolder.FolderName,
                        IsEnabled = scheduler == null ? false : scheduler.IsEnabled,
                        JobCron = scheduler == null ? "" : scheduler.JobCron,
                        JobType = plan.JobType
                    });
                }
                else
                {
                    // With no plan found, "data" is an empty string rather than null, next to
                    // whatever code the lookup returned.
                    result["data"] = "";
                }
            }
            catch (Exception)
            {
                result["result"] = 7;
            }
        }

        /// <summary>
        /// 获取目标文件夹的名称
        /// </summary>
        /// <param name="result"></param>
        protected void GetTargetFolderName(Dictionary<string, object> result)
        {
            int syncId = PageHelper.GetFormValue("syncId", 0);
            // planFolderId is passed through as the raw string from the form, with an empty string
            // when absent.
            string planFolderId = PageHelper.GetFormValue("planFolderId", "");
            result["name"] = WebsiteUtility.Instance.UnionSyncManagement.GetTargetFolderName(syncId, planFolderId);
        }

        #region UnionSyncTask

        protected void CreateUnionSyncTask(Dictionary<string, object> result)
        {
            string userToken = WebsiteUtility.CurrentUserToken;
            string jsonModel = PageHelper.GetFormValue("jsonUnionSyncTask");
            try
            {
                // The task is deserialized from "jsonUnionSyncTask"; the new task's id comes back
                // through the out parameter and is returned as "taskId".
                EDoc2UnionSyncTask model = JsonConvert.DeserializeObject<EDoc2UnionSyncTask>(jsonModel.ToString());

                int taskId;
                int ret = WebsiteUtility.Instance.UnionSyncManagement.CreateUnionSyncTask(userToken, model, out taskId);

                result.Add("result", ret);
                result.Add("taskId", taskId);
            }
            catch (Exception)
            {
                result.Add("result", 7);
            }
        }

        protected void UpdateUnionSyncTask(Dictionary<string, object> result)
        {
            string userToken = WebsiteUtility.CurrentUserToken;
            string jsonModel = PageHelper.GetFormValue("jsonUnionSyncTask");
            try
            {
                EDoc2UnionSyncTask model = JsonConvert.DeserializeObject<EDoc2UnionSyncTask>(jsonModel.ToString());
                // A task without an id cannot be updated, so TaskId 0 is rejected with 7 before
                // the service is called.
                if (model.TaskId == 0)
                {
                    result["result"] = 7;
                    return;
                }

                int ret = WebsiteUtility.Instance.UnionSyncManagement.UpdateUnionSyncTask(userToken, model);

                //执行成功后清空日志进度记录
                if (ret == 0 && model.TaskStatus != UnionTaskStatus.Running)
                {
                    // While a task is still Running its in-memory progress is kept, so
                    // GetSyncLogLogByTaskId can keep merging it into the log list.
                    UnionSyncProgress.Clear(model.TaskId);
                }

                result.Add("result", ret);
            }
            catch (Exception ex)
            {
                // This handler alone returns the exception message under "msg" and uses code 1
                // instead of 7 for failures.
                result.Add("msg", ex.Message);
                result.Add("result", 1);
            }
        }

        /// <summary>
        /// 是否存在正在同步的任务
        /// </summary>
        /// <param name="result"></param>
        protected void CheckExistSyncingTask(Dictionary<string, object> result)
        {
            int planId = PageHelper.GetFormValue("planId", 0);
            // A missing or zero planId answers "exists" false without querying the service.
            if (planId == 0)
            {
                result["exists"] = false;
                return;
            }

            bool exists;
            EDoc2UnionSyncTask task;
            WebsiteUtility.Instance.UnionSyncManagement.CheckExistSyncingTask(planId, out exists,out task);
            result["exists"] = exists;
            // The running task is included only when one exists and was returned, so clients must
            // check "exists" before reading "task".
            if (exists && task != null)
            {
                result["task"] = task;
            }
        }

        /// <summary>
        /// 根据计划id获取任务总数
        /// </summary>
        /// <param name="result"></param>
        protected void GetUnionSyncTaskCountByPlanId(Dictionary<string, object> result)
        {
            int planId = PageHelper.GetFormValue("planId", 0);
            // planId 0 (including an absent field) is rejected with 7; otherwise the service's
            // code and count are both returned.
            if (planId == 0)
            {
                result["result"] = 7;
                return;
            }
            int count;
            int ret = WebsiteUtility.Instance.UnionSyncManagement.GetUnionSyncTaskCountByPlanId(planId, out count);

            result["result"] = ret;
            result["count"] = count;
        }

        /// <summary>
        /// 根据计划id获取一个最后执行的任务
        /// </summary>
        /// <param name="result"></param>
        protected void GetLastUnionTaskByPlanId(Dictionary<string, object> result)
        {
            int planId = PageHelper.GetFormValue("planId", 0);
            if (planId == 0)
            {
                result["result"] = 7;
                return;
            }

            EDoc2UnionSyncTask model;
            // "task" is added only when a task was found, so a plan with no tasks yields just the
            // service's result code.
            var ret = WebsiteUtility.Instance.UnionSyncManagement.GetLastUnionTaskByPlanId(planId, out model);

            result["result"] = ret;

            if (model != null)
            {
                result["task"] = model;
            }
        }

        /// <summary>
        /// 根据计划id获某一页的任务记录
        /// </summary>
        /// <param name="result"></param>
        protected void GetUnionTaskListByPlanId(Dictionary<string, object> result)
        {
            int planId = PageHelper.GetFormValue("planId", 2);
            if (planId == 0)
            {
                result["result"] = 7;
                return;
            }
            // Page defaults are pageNum 0 and pageSize 5 when the client omits them; their meaning
            // is left to the service.
            int pageNum = PageHelper.GetFormValue("pageNum", 0);
            int pageSize = PageHelper.GetFormValue("pageSize", 5);

            int totalCount;
            List<EDoc2UnionSyncTask> ret;

            var flag = WebsiteUtility.Instance.UnionSyncManagement.GetUnionTaskListByPlanId(planId, pageNum, pageSize, out totalCount, out ret);

            result["result"] = flag;
            result["totalCount"] = totalCount;
            // "totalCount" is always written, but "data" is added only when the service produced a
            // list.
            if (ret != null)
            {
                result["data"] = ret;
            }
        }

        /// <summary>
        /// 根据计划id获第一个任务记录
        /// </summary>
        /// <param name="result"></param>
        protected void GetFistUnionTaskByPlanId(Dictionary<string, object> result)
        {
            int planId = PageHelper.GetFormValue("planId", 0);
            if (planId == 0)
            {
                result["result"] = 7;
                return;
            }

            EDoc2UnionSyncTask model;
            // Mirrors GetLastUnionTaskByPlanId, but asks the service for the first task recorded
            // for the plan.
            int ret = WebsiteUtility.Instance.UnionSyncManagement.GetFirstTaskByPlanId(planId, out model);

            result["result"] = ret;
            if (model != null)
            {
                result["task"] = model;
            }
        }

        /// <summary>
        /// 根据任务id获取已迁移的成功和失败数量
        /// </summary>
        /// <param name="result"></param>
        protected void GetTaskCompletedAndFailedFileCount(Dictionary<string, object> result)
        {
            string userToken = WebsiteUtility.CurrentUserToken;
            int taskId = PageHelper.GetFormValue("taskId", 0);

            // A zero or missing taskId answers both counts as 0 without a lookup, so the client
            // always receives both keys.
            if (taskId == 0)
            {
                result["completedCount"] = 0;
                result["failedCount"] = 0;
                return;
            }
            int completedCount;
            int failedCount;
            // The service's return code is not examined; both counts are written whatever it
            // reports.
            WebsiteUtility.Instance.UnionSyncManagement.GetTaskCompletedAndFailedFileCount(taskId, out completedCount, out failedCount);

            result["completedCount"] = completedCount;
            result["failedCount"] = failedCount;
        }

        protected void GetUnionTaskById(Dictionary<string, object> result)
        {
            int taskId = PageHelper.GetFormValue("taskId", 0);
            // taskId 0 is rejected with 7; otherwise the code is returned and "task" only when the
            // task exists.
            if (taskId == 0)
            {
                result["result"] = 7;
                return;
            }

            EDoc2UnionSyncTask model;
            var ret = WebsiteUtility.Instance.UnionSyncManagement.GetUnionSyncTask(taskId, out model);

            result["result"] = ret;
            if (model != null)
            {
                result["task"] = model;
            }
        }

        #endregion

        #region UnionSyncLog

        /// <summary>
        /// 插入一条迁移日志记录
        /// </summary>
        /// <param name="result"></param>
        protected void CreateUnionSyncLog(Dictionary<string, object> result)
        {
            string userToken = WebsiteUtility.CurrentUserToken;
            string jsonModel = PageHelper.GetFormValue("jsonUnionSyncLog");
            try
            {
                // The log entry arrives as JSON in "jsonUnionSyncLog"; its TaskId and ObjectId are
                // used below to clear the matching progress entry.
                EDoc2UnionSyncLog model = JsonConvert.DeserializeObject<EDoc2UnionSyncLog>(jsonModel.ToString());

                string logId;
                int ret = WebsiteUtility.Instance.UnionSyncManagement.CreateUnionSyncLog(userToken, model, out logId);

                //当同步成功或者失败后清空同步进度缓存
                if (ret == 0)
                {
                    // Clears the progress kept for this task and object only after the log was
                    // stored successfully; on failure the progress entry stays in the store.
                    UnionSyncProgress.Clear(model.TaskId, model.ObjectId);
                }

                result.Add("result", ret);
                result.Add("logId", logId);
            }
            catch (Exception)
            {
                result.Add("result", 7);
            }
        }

        /// <summary>
        /// 根据计划获取最后一条日志
        /// </summary>
        /// <param name="result"></param>
        public void GetLastLogByPlanId(Dictionary<string, object> result)
        {
            int planId = PageHelper.GetFormValue("planId", 0);

            EDoc2UnionSyncLog log;
            // A planId of 0 is not rejected here and is passed to the service as is.
            var flag = WebsiteUtility.Instance.UnionSyncManagement.GetLastLogByPlanId(planId,out log);

            result["result"] = flag;

            // "data" is set only when the lookup succeeded and actually produced a log.
            if (flag == 0 && log != null)
            {
                result["data"] = log;
            }
        }

        /// <summary>
        /// 根据任务获取迁移日志
        /// </summary>
        /// <param name="result"></param>
        public void GetSyncLogLogByTaskId(Dictionary<string, object> result)
        {
            // The search criteria come as JSON in "data"; TaskId from it selects both the
            // in-memory progress and the stored logs.
            EDoc2UnionSyncLogSearch search = JsonConvert.DeserializeObject<EDoc2UnionSyncLogSearch>(PageHelper.GetFormValue("data").ToString());

            // In-memory progress entries saved by SaveFileSyncProgress for this task are handed to
            // the service together with the search, so the returned page can include transfers
            // that have no stored log yet.
            List<EDoc2UnionSyncLog> memLogProgressList = UnionSyncProgress.GetSyncProgressList(search.TaskId);
            int totalCount;
            List<EDoc2UnionSyncLog> logList;
            var flag = WebsiteUtility.Instance.UnionSyncManagement.GetSyncLogByTaskId(search, memLogProgressList, out totalCount,out logList);

            result["result"] = flag;
            result["totalCount"] = totalCount;
            // "totalCount" is always returned, but the log list only when the query succeeded.
            if (flag == 0)
            {
                result["data"] = logList;
            }
        }
        #endregion

        #region Scheduler

        /// <summary>
        /// 启用或者禁用作业计划
        /// </summary>
        /// <param name="result"></param>
        protected void EnabledScheduler(Dictionary<string, object> result)
        {
            string userToken = WebsiteUtility.CurrentUserToken;
            int jobId = PageHelper.GetFormValue("jobId", 0);
            // isEnabled defaults to true, so a request without the flag enables the job.
            bool isEnabled = PageHelper.GetFormValue("isEnabled", true);
            try
            {
                int ret = WebsiteUtility.Instance.SchedulerManagement.EnabledScheduler(jobId, isEnabled, "");

                result.Add("result", ret);
            }
            catch (Exception)
            {
                result.Add("result", 7);
            }
        }

        /// <summary>
        /// 更新作业 的表达式
        /// </summary>
        /// <param name="result"></param>
        protected void UpdateScheduler(Dictionary<string, object> result)
        {
            string userToken = WebsiteUtility.CurrentUserToken;
            int jobId = PageHelper.GetFormValue("jobId", 0);
            string jobCron = PageHelper.GetFormValue("jobCron", "");
            if (!string.IsNullOrEmpty(jobCron))
            {
                // The expression is validated before trimming, and an invalid cron is answered
                // with 4602, the same code GetTaskFireTimeBase returns for invalid expressions.
                if (!CronExpression.IsValidExpression(jobCron))
                {
                    result.Add("result", 4602);
                    return;
                }
                jobCron = jobCron.Trim();

                // Expressions that fire every second (with or without the year field) are refused
                // with 4602.
                if (jobCron.Equals("* * * * * ? *") || jobCron.Equals("* * * * * ?"))
                {
                    result.Add("result", 4602);
                    return;
                }
                // In Quartz the first cron field is seconds. A "*" there is replaced with "0" so
                // the job fires once per matching minute instead of every second of it. For
                // example, "* 0/5 * * * ?" becomes "0 0/5 * * * ?".
                if (jobCron.Split(" ")[0] == "*")
                {
                    jobCron = "0" + jobCron.Substring(1);
                }
            }
            try
            {
                // An empty jobCron skips all the checks above and is passed to UpdateScheduler
                // unchanged.
                int ret = WebsiteUtility.Instance.SchedulerManagement.UpdateScheduler(userToken, jobId, jobCron);

                result.Add("result", ret);
            }
            catch (Exception ex)
            {
                LogManager.Error("UpdateScheduler", ex.Message);
                result.Add("result", 7);
            }
        }

        /// <summary>
        /// 根据任务获取最后一条日志
        /// </summary>
        /// <param name="result"></param>
        public void GetLastLogByTaskId(Dictionary<string, object> result)
        {
            string userToken = WebsiteUtility.CurrentUserToken;
            int taskId = PageHelper.GetFormValue("taskId", 0);
            EDoc2UnionSyncLog log;
            var flag = WebsiteUtility.Instance.UnionSyncManagement.GetLastLogByTaskId(taskId,out log);

            result["result"] = flag;

            // "data" is set whenever the code is 0, even if the returned log is null.
            if (flag == 0)
            {
                result["data"] = log;
            }
        }

        /// <summary>
        /// 手动触发作业或者手中停止作业
        /// </summary>
        /// <param name="result"></param>
        public void InstantOperation(Dictionary<string, object> result)
        {
            int ret = 0;
            string userToken = WebsiteUtility.CurrentUserToken;
            // The value read from the "jobId" field is stored in planId and passed to the
            // scheduler calls as their id argument.
            int planId = PageHelper.GetFormValue("jobId", 0);
            // isRun defaults to true, so a request without the flag triggers the job rather than
            // stopping it.
            bool isRun = PageHelper.GetFormValue("isRun", true);

            try
            {
                if (isRun)
                {
                    ret = WebsiteUtility.Instance.SchedulerManagement.TriggerScheduler(planId, "", "");
                }
                else
                {
                    ret = WebsiteUtility.Instance.SchedulerManagement.StopScheduler(planId, "");
                }
                result.Add("result", ret);
            }
            catch (Exception)
            {
                result.Add("result", 7);
            }
        }

        public void GetSchedulerForCron(Dictionary<string, object> result)
        {
            int jobId = PageHelper.GetFormValue("jobId", 0);
            try
            {
                EDoc2Scheduler scheduler;
                // The scheduler is returned under "data" together with the code, even when the
                // lookup failed and it is null.
                int ret = WebsiteUtility.Instance.SchedulerManagement.GetSchedulerByJobId(jobId, out scheduler);
                result.Add("result", ret);

                result.Add("data", scheduler);
            }
            catch (Exception)
            {
                result.Add("result", 7);
            }
        }
        #endregion

        #region UnionSyncConfig

        public void GetUnionConfig(Dictionary<string, object> result)
        {
            // The id is read straight from the request form. An absent field converts to 0 and
            // non-numeric text throws a FormatException, which this handler does not catch.
            int planId = Convert.ToInt32((string)Context.Request.Form["planId"]);

            EDoc2UnionSyncConfig config;

            var ret = WebsiteUtility.Instance.UnionSyncManagement.GetUnionSyncConfig(planId, out config);
            // The config is added only on success; "result" is always added after it.
            if (ret == 0)
            {
                result.Add("data", config);
            }
            result.Add("result", ret);
        }

        public void SetUnionConfig(Dictionary<string, object> result)
        {
            string userToken = WebsiteUtility.CurrentUserToken;

            // All four settings use the same direct conversion, so any absent field becomes 0 in
            // the stored config.
            int planId = Convert.ToInt32((string)Context.Request.Form["planId"]);
            int threadCount = Convert.ToInt32((string)Context.Request.Form["threadCount"]);
            int byteSize = Convert.ToInt32((string)Context.Request.Form["byteSize"]);
            int progressFileSize = Convert.ToInt32((string)Context.Request.Form["progressFileSize"]);

            EDoc2UnionSyncConfig tmps = new EDoc2UnionSyncConfig()
            {
                PlanId = planId,
                ThreadCount = threadCount,
                ByteSize = byteSize,
                ProgressFileSize = progressFileSize
            };

            var ret = WebsiteUtility.Instance.UnionSyncManagement.SetUnionSyncConfig(userToken, tmps);

            result.Add("result", ret);
        }
        #endregion

        public void GetTargetToken(Dictionary<string, object> result)
        {
            int syncId = PageHelper.GetFormValue("syncId", 0);
            
            // The helper's return code is discarded; "result" is always 0 and "token" is empty
            // when the user is not signed in or the lookup failed.
            GetTargetTokenBase(syncId, out string target_token);

            result["token"] = target_token;
            result["result"] = 0;
        }

        public void GetTaskeFireTime(Dictionary<string, object> result)
        {
            string cronStr = PageHelper.GetFormValue("cronStr", "");
            // numTimes defaults to 0, which yields an empty list.
            int numTimes = PageHelper.GetFormValue("numTimes", 0);

            var ret = GetTaskFireTimeBase(cronStr, numTimes, out List<string> list);
            result.Add("result", ret);
            result.Add("data", list);
        }
        /// <summary>
        /// Turns a cron expression into the next numTimes fire times as formatted local-time
        /// strings. It returns 0 on success and 4602 for an empty, invalid or failing expression,
        /// and in every one of those cases list is at least an empty list.
        /// </summary>
        private int GetTaskFireTimeBase(string cronStr, int numTimes, out List<string> list, string format = "")
        {
            // list is assigned before any check so callers can always read it, even on an error
            // return.
            list = new List<string>();

            // A negative count throws instead of returning a code; GetTaskeFireTime does not catch
            // it.
            if (numTimes < 0)
            {
                throw new Exception("参数numTimes值大于等于0");
            }
            if (string.IsNullOrEmpty(cronStr))
            {
                return 4602;
            }
            if (!CronExpression.IsValidExpression(cronStr))
            {
                return 4602;
            }
            cronStr = cronStr.Trim();

            try
            {
                var trigger = new Quartz.Impl.Triggers.CronTriggerImpl();
                // A bare cron trigger is used only as a calculator; it is never scheduled.
                trigger.CronExpression = new CronExpression(cronStr);

                // 使用QTZ的静态方法来生成触发时间
                var tim = TriggerUtils.ComputeFireTimes((Quartz.Spi.IOperableTrigger)trigger, null, numTimes);
                foreach (var d in tim)
                {
                    // Each fire time's DateTime is treated as UTC and converted to the server's
                    // local zone. The caller's format is used when given, otherwise "yyyy-MM-dd
                    // HH:mm:ss"; GetAllUnionSyncPlan passes "yyyy-MM-dd HH:mm".
                    list.Add(TimeZoneInfo.ConvertTimeFromUtc(d.DateTime, TimeZoneInfo.Local).ToString(string.IsNullOrEmpty(format) ? "yyyy-MM-dd HH:mm:ss" : format));
                }
            }
            catch (Exception ex)
            {
                LogManager.Error("GetTaskFireTimeBase", ex.ToString());
                return 4602;
            }
            return 0;
        }
        /// <summary>
        /// Returns 4 when the current token maps to no signed-in user and 4507 when any step
        /// throws; target_token stays empty in both cases, and the pToken value from the service is
        /// not used.
        /// </summary>
        private int GetTargetTokenBase(int syncId,out string target_token)
        {
            target_token = string.Empty;
            string pUserToken;
            string pToken = null;
            try
            {
                pUserToken = WebsiteUtility.CurrentUserToken;
                int userId = WebsiteUtility.Instance.EDoc2Managers.SignedInUserManager.GetSignedInUserId(pUserToken);

                // User ids below 1 are treated as not signed in, and the token request is never
                // made for them.
                if (userId < 1)
                {
                    return 4;
                }

                WebsiteUtility.Instance.UnionSyncManagement.GetTargetTokenBase(syncId, ref pToken, ref target_token);

            }
            catch (System.Exception)
            {
                return 4507;
            }
            return 0;
        }

        protected void CheckSyncPlanFolderId(Dictionary<string, object> result)
        {
            // A non-numeric folderId leaves folderId at 0, which is still passed to the
            // containment check.
            int.TryParse(PageHelper.GetFormValue("folderId", "0"), out int folderId);
            string planFolderIds = PageHelper.GetFormValue("planFolderIds", "");

            // planFolderIds is passed as the raw comma-separated string; the service decides
            // whether folderId lies inside any of those folders.
            var ret = WebsiteUtility.Instance.UnionSyncManagement.CheckFolderIsContain(folderId, planFolderIds, out bool isContains);

            result.Add("result", ret);
            result.Add("isContains", isContains);
        }

        protected void GetSyncPlanFolderInfo(Dictionary<string, object> result)
        {
            // The ids arrive as one comma-separated string. For example, "12,abc,0,15" splits into
            // four entries, of which only 12 and 15 are looked up.
            string[] planFolderIds = PageHelper.GetFormValue("planFolderIds", "").Split(',');
            if (planFolderIds.Length == 0)
            {
                result.Add("result", 7);
                return;
            }
            int ret = 0;
            var data = new List<IEDoc2Folder>();
            IEDoc2Folder folder = null;
            foreach (var planFolderId in planFolderIds)
            {
                // Entries that are not numbers, or are below 1, are skipped without affecting the
                // response.
                if (!int.TryParse(planFolderId, out int tmp)) continue;
                if (tmp < 1) continue;
                try
                {
                    // A lookup that fails, throws or returns no folder is skipped, so the list
                    // holds only the folders that were found.
                    ret = WebsiteUtility.Instance.DocumentManagement.GetFolderById(tmp, out folder);
                    if (ret != 0) continue;
                }
                catch (Exception)
                {
                    continue;
                }
                if (folder == null) continue;
                data.Add(folder);
            }
            // "result" holds the code of the last lookup attempted, or 0 if no entry was valid,
            // not an aggregate over all entries.
            result.Add("result", ret);
            result.Add("list", data);
        }

        /// <summary>
        /// 触发指定文件计划
        /// </summary>
        /// <param name="result"></param>
        protected void TriggerFilePlan(Dictionary<string, object> result)
        {
            string userToken = WebsiteUtility.CurrentUserToken;
            try
            {
                SpecifiedFileSyncModel syncModel = JsonConvert.DeserializeObject<SpecifiedFileSyncModel>(PageHelper.GetFormValue("data").ToString());

                // FileIds is a comma-separated string; "3,8,21" becomes [3, 8, 21], and any
                // non-numeric entry throws a FormatException that is answered with 7.
                int[] fileIds = syncModel.FileIds.Split(',').ToList().Select(x => Convert.ToInt32(x)).ToArray();
                // Only the target side, the plan name, the update strategy and the file ids are
                // forwarded; the service creates the plan and starts a task in one call.
                SpecifiedFileSyncParameter para = new SpecifiedFileSyncParameter()
                {
                    FileIds= fileIds,
                    PlanName= syncModel.PlanName,
                    TargetFolderId = syncModel.TargetFolderId,
                    TargetSyncId = syncModel.TargetSyncId,
                    UpdateStrategy = syncModel.UpdateStrategy
                };
                EDoc2UnionSyncTask task;
                var ret = WebsiteUtility.Instance.UnionSyncManagement.CreateAndTriggerSpecifiedFilePlan(userToken, para,out task);
                
                result.Add("result", ret);
                result.Add("taskId", task.TaskId);
            }
            catch (Exception)
            {
                result.Add("result", 7);
            }
        }

        public void SaveFileSyncProgress(Dictionary<string, object> result)
        {
            // The progress entry arrives as JSON in "data"; a body of "null" deserializes to null
            // and is rejected with 7.
            EDoc2UnionSyncLog model = JsonConvert.DeserializeObject<EDoc2UnionSyncLog>(PageHelper.GetFormValue("data").ToString());
            if (model == null)
            {
                result.Add("result", 7);
                return;
            }
            // Stores the entry in the shared in-memory progress store, where GetSyncLogLogByTaskId
            // picks it up until CreateUnionSyncLog or UpdateUnionSyncTask clears it.
            UnionSyncProgress.SaveProgress(model);

            result.Add("result", 0);
        }
    }
}
