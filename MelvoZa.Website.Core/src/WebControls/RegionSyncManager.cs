/*
 * Server-side handlers for cross-region synchronization: plans, their tasks, per-file sync logs,
 * the Quartz jobs that schedule plans, and the storage records that tie file versions to regions.
 * Each handler reads its inputs through PageHelper and calls RegionSyncManagement, FDFSManagement,
 * SchedulerManagement or RegionManagement on WebsiteUtility.Instance. It fills the caller's
 * dictionary, usually with a status under "result" and payload under keys such as "data", "task",
 * "plans" or "planId". Plan, task, log and search objects arrive as JSON strings and are read with
 * Json.NET. Most handlers turn exceptions into ResultCodes.Unknown, but several have no try block
 * and let them propagate. After a file copy, the sync-log handler also reconciles the target
 * region's storage records.
 */
using MelvoZa.FDFS;
using MelvoZa.Region;
using MelvoZa.RegionSync;
using MelvoZa.Scheduler;
using MelvoZa.Website.WebService.WebserviceClients.FormWebApi.ZKeys;
using MelvoZa.Watermark;
using Microsoft.AspNetCore.Http;
using Newtonsoft.Json;
using Quartz;
using System;
using System.Collections.Generic;

namespace MelvoZa.Website.WebControls
{
    /// <summary>跨区域同步系统管理</summary>
    public class RegionSyncManager : RichClientControl
    {
        /// <summary>添加区域同步计划</summary>
        /// <param name="result"></param>
        protected void AddRegionSyncPlan(Dictionary<string, object> result)
        {
            var userToken = WebsiteUtility.CurrentUserToken;
            var str = PageHelper.GetFormValue("jsonRegionSyncPlan");
            try
            {
                // Malformed JSON throws here inside the try, so the client gets
                // ResultCodes.Unknown and no planId or jobId keys.
                EDoc2RegionSyncPlan regionSyncPlan = JsonConvert.DeserializeObject<EDoc2RegionSyncPlan>(str.ToString());
                // JobType is forced to BackStage whatever the client sent, so every plan created
                // through this handler is a background job.
                regionSyncPlan.JobType = JobType.BackStage;

                // The plan and its scheduler job are created by one call. planId and jobId are
                // added even when iResult is non-zero, holding whatever values the call assigned
                // to them.
                int iResult = WebsiteUtility.Instance.RegionSyncManagement.AddRegionPlan(userToken, regionSyncPlan, out var planId, out var jobId);
                result.Add("result", iResult);
                result.Add("planId", planId);
                result.Add("jobId", jobId);
            }
            catch (Exception e)
            {
                // The exception text only goes to the console; the response carries just the
                // generic code.
                Console.WriteLine(e.Message);
                result.Add("result", (int)ResultCodes.Unknown);
            }
        }

        /// <summary>修改区域计划</summary>
        /// <param name="result"></param>
        protected void UpdateRegionPlanEndOperateId(Dictionary<string, object> result)
        {
            var userToken = WebsiteUtility.CurrentUserToken;
            var fileVerId = PageHelper.GetFormValue("fileVerId", 0);
            var planId = PageHelper.GetFormValue("planId", 0);
            // Both ids must be non-zero; a zero for either stops here with ResultCodes.Unknown
            // before any lookup is made.
            if (fileVerId == 0 || planId == 0)
            {
                result["result"] = (Int32)ResultCodes.Unknown;
                return;
            }

            try
            {
                // Success is judged by whether a plan object came back, not by the return code of
                // this lookup.
                WebsiteUtility.Instance.RegionSyncManagement.GetRegionPlanById(planId, out var regionSyncPlan);
                if (regionSyncPlan != null)
                {
                    ((EDoc2RegionSyncPlan)regionSyncPlan).EndFileVerId = fileVerId;
                    // The stored plan is read, only its EndFileVerId is replaced with the posted
                    // version, and the whole object is written back, so all other fields keep
                    // their stored values.
                    int iResult = WebsiteUtility.Instance.RegionSyncManagement.UpdateRegionPlan(userToken, (EDoc2RegionSyncPlan)regionSyncPlan);
                    result["result"] = iResult;
                    return;
                }

                result["result"] = (Int32)ResultCodes.Unknown;
            }
            catch (Exception e)
            {
                // The indexer is used here and above, so this overwrites rather than collides with
                // any "result" already set.
                result["result"] = (Int32)ResultCodes.Unknown;
            }
        }


        /// <summary>删除区域同步计划</summary>
        /// <param name="result"></param>
        protected void RemoveRegionSyncPlan(Dictionary<string, object> result)
        {
            var userToken = WebsiteUtility.CurrentUserToken;
            var planId = PageHelper.GetFormValue("planId", 0);
            try
            {
                // planId is not checked for zero here, unlike in the task handlers; it is passed
                // to RemoveRegionPlan as read.
                int iResult = WebsiteUtility.Instance.RegionSyncManagement.RemoveRegionPlan(userToken, planId);
                result.Add("result", iResult);
            }
            catch (Exception e)
            {
                result.Add("result", (int)ResultCodes.Unknown);
            }
        }

        /// <summary>获取区域同步计划列表</summary>
        /// <param name="result"></param>
        protected void GetAllRegionSyncPlan(Dictionary<string, object> result = null)
        {
            try
            {
                var pageNum = PageHelper.GetFormValue("pageNum", 0);
                var pageSize = PageHelper.GetFormValue("pageSize", 0);
                // pageNum and pageSize go to the management layer unchanged; how a value of 0 is
                // treated is decided there.
                int iResult = WebsiteUtility.Instance.RegionSyncManagement.GetRegionSyncPlanList(pageNum, pageSize, out var totalCount, out var list);
                result.Add("result", iResult);

                // totalCount and plans are added only on success; on failure the client gets just
                // the status.
                if (iResult == 0)
                {
                    result.Add("totalCount", totalCount);
                    result.Add("plans", list);
                }
            }
            catch (Exception e)
            {
                result.Add("result", (int)ResultCodes.Unknown);
            }
        }

        /// <summary>跨区域同步计划</summary>
        /// <param name="result"></param>
        protected void GetRegionSyncPlan(Dictionary<string, object> result)
        {
            var planId = PageHelper.GetFormValue("planId", 0);

            try
            {
                // The plan object is returned under "data" only when the lookup status is 0.
                int iResult = WebsiteUtility.Instance.RegionSyncManagement.GetRegionPlanById(planId, out var regionSyncPlan);
                result.Add("result", iResult);
                if (iResult == 0)
                {
                    result.Add("data", regionSyncPlan);
                }
            }
            catch (Exception e)
            {
                // This catch uses RegionSyncErrorCodes.Unknown through the indexer, so it replaces
                // a "result" that was already added before the failure.
                result["result"] = (int)RegionSyncErrorCodes.Unknown;
            }
        }

        /// <summary>创建任务</summary>
        /// <param name="result"></param>
        protected void CreateRegionSyncTask(Dictionary<string, object> result)
        {
            var userToken = WebsiteUtility.CurrentUserToken;
            var str = PageHelper.GetFormValue("jsonRegionSyncTask");
            try
            {
                EDoc2RegionSyncTask regionSyncTask = JsonConvert.DeserializeObject<EDoc2RegionSyncTask>(str.ToString());
                // taskId is added alongside the status whatever the status is.
                int iResult = WebsiteUtility.Instance.RegionSyncManagement.AddRegionSyncTask(userToken, regionSyncTask, out var taskId);
                result.Add("result", iResult);
                result.Add("taskId", taskId);
            }
            catch (Exception e)
            {
                result.Add("result", (int)ResultCodes.Unknown);
            }
        }

        /// <summary>更新任务</summary>
        /// <param name="result"></param>
        protected void UpdateRegionSyncTask(Dictionary<string, object> result)
        {
            var userToken = WebsiteUtility.CurrentUserToken;
            var str = PageHelper.GetFormValue("jsonRegionSyncTask");
            try
            {
                var regionSyncTask = JsonConvert.DeserializeObject<EDoc2RegionSyncTask>(str.ToString());
                // Json.NET leaves TaskId at 0 when the JSON omits it, and since updates are keyed
                // by that id, such a task is rejected before the update call.
                if (regionSyncTask.TaskId == 0)
                {
                    result["result"] = (int)ResultCodes.Unknown;
                    return;
                }

                int iResult = WebsiteUtility.Instance.RegionSyncManagement.UpdateRegionSyncTask(userToken, regionSyncTask);
                result.Add("result", iResult);
            }
            catch (Exception e)
            {
                // Unlike most handlers, a failure here returns status 1 together with the
                // exception message under "msg".
                result.Add("msg", e.Message);
                result.Add("result", 1);
            }
        }

        /// <summary>检查是否存在同步中的任务</summary>
        /// <param name="result"></param>
        protected void CheckExistSyncingTask(Dictionary<string, object> result)
        {
            var planId = PageHelper.GetFormValue("planId", 0);
            // A zero planId answers "exists" = false without asking the management layer.
            if (planId == 0)
            {
                result["exists"] = false;
                return;
            }

            // This call has no try block, so its exceptions reach the caller, and its return code
            // is not passed on.
            WebsiteUtility.Instance.RegionSyncManagement.CheckExistSyncingTask(planId, out var exist, out var regionTask);
            result["exists"] = exist;
            // "task" is added only when a syncing task exists and was actually returned.
            if (exist && regionTask != null)
            {
                result["task"] = regionTask;
            }
        }

        /// <summary>按方案获取任务</summary>
        /// <param name="result"></param>
        protected void GetLastRegionTaskByPlanId(Dictionary<string, object> result)
        {
            var planId = PageHelper.GetFormValue("planId", 0);
            if (planId == 0)
            {
                result["result"] = (int)ResultCodes.Unknown;
                return;
            }

            int iResult = WebsiteUtility.Instance.RegionSyncManagement.GetLastRegionTaskByPlanId(planId, out var regionTask);
            result["result"] = iResult;
            // "task" is attached whenever one came back, independent of iResult.
            if (regionTask != null)
            {
                result["task"] = regionTask;
            }
        }

        /// <summary>按方案获取任务列表</summary>
        /// <param name="result"></param>
        protected void GetRegionTaskListByPlanId(Dictionary<string, object> result)
        {
            var planId = PageHelper.GetFormValue("planId", 2); //计划ID
            if (planId == 0)
            {
                result["result"] = (int)ResultCodes.Unknown;
                return;
            }

            //获取分页指针
            var pageNum = PageHelper.GetFormValue("pageNum", 0);
            //获取分页大小
            var pageSize = PageHelper.GetFormValue("pageSize", 5);

            // The plan's tasks are paged by pageNum and pageSize. totalCount is written whatever
            // the status is, and "data" only when a list was returned.
            int iResult = WebsiteUtility.Instance.RegionSyncManagement.GetRegionTaskListByPlanId(
                planId, pageNum, pageSize, out var totalCount, out var taskList);
            result["result"] = iResult;
            result["totalCount"] = totalCount;
            if (taskList != null)
            {
                result["data"] = taskList;
            }
        }

        /// <summary>获取方案的首个任务</summary>
        /// <param name="result"></param>
        protected void GetFistRegionTaskByPlanId(Dictionary<string, object> result)
        {
            //获取计划ID
            var planId = PageHelper.GetFormValue("planId", 0);
            if (planId == 0)
            {
                result["result"] = (int)ResultCodes.Unknown;
                return;
            }
            // As with the last task, "task" is added whenever the call returns one, regardless of
            // iResult.
            int iResult = WebsiteUtility.Instance.RegionSyncManagement.GetFirstTaskByPlanId(planId, out var task);
            result["result"] = iResult;
            if (task != null)
            {
                result["task"] = task;
            }
        }

        /// <summary>
        /// Reports how many files of one task completed and failed. A zero taskId yields 0 and 0
        /// without calling the management layer, and the call's own return code is never sent to
        /// the client.
        /// </summary>
        protected void GetTaskCompletedAndFailedFileCount(Dictionary<string, object> result)
        {
            var userToken = WebsiteUtility.CurrentUserToken;
            var taskId = PageHelper.GetFormValue("taskId", 0);
            if (taskId == 0)
            {
                result["completedCount"] = 0;
                result["failedCount"] = 0;
                return;
            }
            WebsiteUtility.Instance.RegionSyncManagement.GetTaskCompletedAndFailedFileCount(taskId,
                out var completedCount, out var failedCount);
            result["completedCount"] = completedCount;
            result["failedCount"] = failedCount;
        }

        /// <summary>创建同步日志</summary>
        /// <param name="result"></param>
        protected void CreateRegionSyncLog(Dictionary<string, object> result)
        {
            var userToken = WebsiteUtility.CurrentUserToken;
            var str = PageHelper.GetFormValue("jsonRegionSyncLog");
            var fileMd5 = PageHelper.GetFormValue("fileMd5", string.Empty);
            var tRegionId = PageHelper.GetFormValue("regionId", 0);
            var tFileEntityId = PageHelper.GetFormValue("tFileEntityId", "");
            try
            {
                var regionSyncLog = JsonConvert.DeserializeObject<EDoc2RegionSyncLog>(str.ToString());
                // The log is written first, and the storage bookkeeping below only follows it.
                // Nothing here removes the log if a later step fails.
                int iResult = WebsiteUtility.Instance.RegionSyncManagement.AddRegionSyncLog(userToken, regionSyncLog, out var logId);

                //需要验证版本是否存在
                if (regionSyncLog.SyncStatus != RegionSyncLogStatus.Ok)
                {
                    // For a failed sync, the storage record for this version on the target region
                    // is deleted, so the version is not recorded as held there.
                    WebsiteUtility.Instance.FDFSManagement.DeleteFileStorageInfo(
                        regionSyncLog.FileVerId, tRegionId);
                }
                else
                {
                    // When no target entity id is posted, no record is created. Instead, the
                    // existing storage record for this version on the target region is reconciled
                    // by MD5.
                    if (string.IsNullOrEmpty(tFileEntityId))
                    {
                        // An MD5 and a positive target region are both required; without them only
                        // the log is kept.
                        if (!string.IsNullOrEmpty(fileMd5) && tRegionId > 0)
                        {
                            //查询库里是否存在相同的文件实体
                            bool isExistSameFileEntity = false;
                            if (!string.IsNullOrEmpty(fileMd5))
                            {
                                WebsiteUtility.Instance.FDFSManagement.GetFileEntityInfoByFileMd5AndAreaId(
                                    fileMd5, tRegionId, out var fileEntityInfos);
                                // The first match is adopted only when more than one entity with
                                // this MD5 exists in the region. With one or none,
                                // isExistSameFileEntity stays false and the record keeps its own
                                // entity.
                                if (fileEntityInfos != null && fileEntityInfos.Count > 1)
                                {
                                    tFileEntityId = fileEntityInfos[0].FileEntityId;
                                    isExistSameFileEntity = true;
                                }
                            }

                            WebsiteUtility.Instance.FDFSManagement.GetFileStorageInfo(
                                regionSyncLog.FileVerId, tRegionId, out var fileStorageInfo);
                            if (fileStorageInfo != null)
                            {
                                if (isExistSameFileEntity)
                                {
                                    var fileEntityId = fileStorageInfo.FileEntityId;
                                    // Example: the MD5 matches entities [A, B] and the record
                                    // points to C. The record is repointed to A, then entity C and
                                    // its file are deleted. If the record already points to A,
                                    // nothing changes.
                                    if (tFileEntityId != fileEntityId)
                                    {
                                        fileStorageInfo.FileEntityId = tFileEntityId;
                                        WebsiteUtility.Instance.FDFSManagement.UpdateFileStorageInfoEntityId(
                                            regionSyncLog.FileVerId, tRegionId, tFileEntityId);
                                        WebsiteUtility.Instance.FDFSManagement.DeleteFileEntityInfoAndEntity(
                                            userToken, new List<string> { fileEntityId });
                                    }
                                }
                                else if (string.IsNullOrEmpty(fileStorageInfo.FileMd5))
                                {
                                    var fileEntityId = fileStorageInfo.FileEntityId;
                                    // Without a shared entity, a record whose MD5 is empty has the
                                    // posted MD5 written onto its entity, so later syncs of the
                                    // same content can find it by MD5.
                                    WebsiteUtility.Instance.FDFSManagement.UpdateFileEntityMd5(fileEntityId, fileMd5, true);
                                    //旧版本的md5为空，需要更新
                                }
                            }
                            else
                            {
                                // A missing storage record is only logged; the response still
                                // carries the log's status.
                                MelvoZa.Package.Log.LogManager.Info($"fileStorageInfo=null,RegionSyncLog.FileVerId={regionSyncLog.FileVerId}，tRegionId={tRegionId}");
                            }
                            
                        }
                    }
                    else
                    {
                        //添加文件存储信息
                        //创建文件存储信息
                        EDoc2FileStorageInfo targetFileStorageInfo = new EDoc2FileStorageInfo()
                        {
                            RegionId = tRegionId,
                            FileVerId = regionSyncLog.FileVerId,
                            FileStorageType = FileStorageType.Default,
                            FileEntityId = tFileEntityId,
                            FileName = regionSyncLog.ObjectName,
                        };

                        // With a target entity id, a new storage record is created linking
                        // version, target region and entity, using the default storage type and
                        // the log's object name. Its return code replaces the log's status in
                        // "result".
                        iResult = WebsiteUtility.Instance.FDFSManagement.CreateFileStorageInfo(targetFileStorageInfo);
                    }
                }

                // logId is returned on every path that does not throw; "result" is
                // AddRegionSyncLog's status except in the create branch.
                result.Add("result", iResult);
                result.Add("logId", logId);
            }
            catch (Exception e)
            {
                result.Add("result", (int)ResultCodes.Unknown);
            }
               
        }

        /// <summary>更新文件实体接口</summary>
        /// <param name="result"></param>
        protected void UpdateFileEntityMd5(Dictionary<string, object> result)
        {
            var fileEntityId = PageHelper.GetFormValue("fileEntityId");
            var fileMd5 = PageHelper.GetFormValue("fileMd5");
            // Neither field is checked before the call; the status from UpdateFileEntityMd5 is
            // returned as is.
            var iResult = WebsiteUtility.Instance.FDFSManagement.UpdateFileEntityMd5(fileEntityId, fileMd5, true);
            result["result"] = iResult;
        }

        /// <summary>获取最后的同步日志</summary>
        /// <param name="result"></param>
        public void GetLastLogByPlanId(Dictionary<string, object> result)
        {
            var planId = PageHelper.GetFormValue("planId", 0);
            int iResult = WebsiteUtility.Instance.RegionSyncManagement.GetLastLogByPlanId(planId, out var rLog);
            result["result"] = iResult;
            // "data" is set only when the call succeeds and a log was actually found.
            if (iResult == 0 && rLog != null)
            {
                result["data"] = rLog;
            }
        }

        /// <summary>按任务ID获取日志</summary>
        /// <param name="result"></param>
        public void GetSyncLogLogByTaskId(Dictionary<string, object> result)
        {
            // The search criteria arrive as one JSON object in the "data" field. There is no try
            // block, so malformed JSON throws to the caller.
            var edoc2RegionLogSearch = JsonConvert.DeserializeObject<Edoc2RegionLogSearch>(
                PageHelper.GetFormValue("data").ToString());
            int iResult = WebsiteUtility.Instance.RegionSyncManagement.GetSyncLogByTaskId(
                edoc2RegionLogSearch,
                out var totalCount,
                out var logList);
            result["result"] = iResult;
            // totalCount is written whatever the status; the log list only on success.
            result["totalCount"] = totalCount;
            if (iResult == 0)
            {
                result["data"] = logList;
            }
        }

        protected void EnabledScheduler(Dictionary<string, object> result)
        {
            var userToken = WebsiteUtility.CurrentUserToken;
            var jobId = PageHelper.GetFormValue("jobId", 0);
            var isEnabled = PageHelper.GetFormValue("isEnabled", true);
            try
            {
                // Turns the plan's scheduler job on or off by jobId; a zero jobId is not checked
                // here, and the scheduler's status is returned.
                int iResult = WebsiteUtility.Instance.SchedulerManagement.EnabledScheduler(jobId, isEnabled, userToken);
                result.Add("result", iResult);
            }
            catch (Exception e)
            {
                result.Add("result", (int)ResultCodes.Unknown);
            }
        }

        protected void UpdateScheduler(Dictionary<string, object> result)
        {
            var userToken = WebsiteUtility.CurrentUserToken;

            var jobId = PageHelper.GetFormValue("jobId", 0);
            var jobCron = PageHelper.GetFormValue("jobCron", "");
            // Validation runs only when a cron string was posted; an empty one is passed to
            // UpdateScheduler unchanged.
            if (!String.IsNullOrEmpty(jobCron) == true)
            {
                //检查表达式是否合法
                bool bIsCheckCron = CronExpression.IsValidExpression(jobCron);
                if (bIsCheckCron == false)
                {
                    result.Add("result", (int)RegionSyncErrors.InvalidCron);
                    return;
                }

                // Trimming happens after validation, so the comparisons and the split below see no
                // surrounding spaces.
                jobCron = jobCron.Trim();
                // An expression with every field "*" fires every second and is rejected as
                // InvalidCron, with or without the year field.
                if (jobCron.Equals("* * * * * ? *") == true || jobCron.Equals("* * * * * ?") == true)
                {
                    result.Add("result", (int)RegionSyncErrors.InvalidCron);
                    return;
                }

                // A "*" seconds field becomes "0": "* 0/5 * * * ?" turns into "0 0/5 * * * ?",
                // which fires once at the start of each matching minute instead of every second of
                // it.
                if (jobCron.Split(" ")[0] == "*")
                {
                    jobCron = "0" + jobCron.Substring(1);
                }
            }

            try
            {
                int iResult = WebsiteUtility.Instance.SchedulerManagement.UpdateScheduler(userToken, jobId, jobCron);
                result.Add("result", iResult);
            }
            catch (Exception e)
            {
                // The message goes only to the console; the client sees ResultCodes.Unknown.
                Console.WriteLine(e.Message);
                result.Add("result", (int)ResultCodes.Unknown);
            }
        }

        /// <summary>获取最后的同步日志</summary>
        /// <param name="result"></param>
        public void GetLastLogByTaskId(Dictionary<string, object> result)
        {
            var userToken = WebsiteUtility.CurrentUserToken;
            //获取任务ID
            var taskId = PageHelper.GetFormValue("taskId", 0);
            int iResult = WebsiteUtility.Instance.RegionSyncManagement.GetLastLogByTaskId(taskId, out var rLog);
            result["result"] = iResult;
            if (iResult == 0)
            {
                // "data" is set on success even when the returned log is null.
                result["data"] = rLog;
            }
        }

        public void InstantOperation(Dictionary<string, object> result)
        {
            int iResult = 0;
            var userToken = WebsiteUtility.CurrentUserToken;
            var jobId = PageHelper.GetFormValue("jobId", 0);
            var isRun = PageHelper.GetFormValue("isRun", true);
            try
            {
                // isRun true fires the job now through TriggerScheduler with an empty third
                // argument; false stops it through StopScheduler. The status of whichever call ran
                // is returned.
                if (isRun == true)
                {
                    iResult = WebsiteUtility.Instance.SchedulerManagement.TriggerScheduler(jobId, userToken, "");
                }
                else
                {
                    iResult = WebsiteUtility.Instance.SchedulerManagement.StopScheduler(jobId, userToken);
                }

                result.Add("result", iResult);
            }
            catch (Exception e)
            {
                result.Add("result", (int)ResultCodes.Unknown);
            }
        }

        public void GetSchedulerForCron(Dictionary<string, object> result)
        {
            var jobId = PageHelper.GetFormValue("jobId", 0);
            try
            {
                int iResult = WebsiteUtility.Instance.SchedulerManagement.GetSchedulerByJobId(jobId, out var scheduler);
                result.Add("result", iResult);
                // The scheduler object is added under "data" whatever the status, so a failed
                // lookup still returns the key.
                result.Add("data", scheduler);
            }
            catch (Exception e)
            {
                result.Add("result", (int)ResultCodes.Unknown);
            }
        }



        //--------------------------------------------------------------------- generalOperation
        protected void GetAllRegions(Dictionary<string, object> result)
        {
            List<Dictionary<string, string>> arrRegion = new List<Dictionary<string, string>>();
            // The return code of GetAllRegions is not checked; the loop works on whatever regions
            // list it assigned.
            WebsiteUtility.Instance.RegionManagement.GetAllRegions(WebsiteUtility.CurrentUserToken,
                out var regions);
            foreach (var region in regions)
            {
                // Each region is flattened into a string dictionary. The two enums are sent as
                // their integer values, and a null name, server or TSAP becomes a null value
                // rather than an empty string.
                var dic = new Dictionary<string, String>();
                dic.Add("RegionId", region.RegionId.ToString());
                dic.Add("RegionName", region.RegionName?.ToString());
                dic.Add("RegionPort", region.RegionPort.ToString());
                dic.Add("RegionServer", region.RegionServer?.ToString());
                dic.Add("TSAP", region.TSAP?.ToString());
                dic.Add("StoragePlatform", ((int)region.StoragePlatform).ToString());
                dic.Add("RegionType", ((int)region.RegionType).ToString());
                arrRegion.Add(dic);
            }

            result["regions"] = arrRegion;
        }

        /// <summary>按区域获取文件元数据</summary>
        /// <param name="result"></param>
        protected void GetFilesByRegion(Dictionary<string, object> result)
        {
            int sRegionId;
            // If either region id is not an integer, or planId is 0, the handler returns with the
            // dictionary untouched, so the response has no "result" key.
            if (!int.TryParse(PageHelper.GetFormValue("sRegionId", string.Empty), out sRegionId))
            {
                return;
            }

            int tRegionId;
            if (!int.TryParse(PageHelper.GetFormValue("tRegionId", string.Empty), out tRegionId))
            {
                return;
            }

            var planId = PageHelper.GetFormValue("planId", 0);
            if (planId == 0)
            {
                return;
            }

            //开始的元数据版本号
            int beginFileVerId = PageHelper.GetFormValue("endFileVerId", 22);
            //文件数量
            var PageSize = PageHelper.GetFormValue("PageSize", 20);
            //文件分页数量
            var PageNumber = PageHelper.GetFormValue("PageNumber", 1);
            // The value posted as endFileVerId is passed as the starting version, along with
            // PageSize and PageNumber. fileList and isLast go out only when the call returns 0.
            int iResult = WebsiteUtility.Instance.FDFSManagement.GetFileStorageByRegionId(
                planId, sRegionId, tRegionId, PageSize, PageNumber, beginFileVerId, out var isLast, out var fileList
                );
            result["result"] = iResult;
            if (iResult != 0)
                return;

            result["fileList"] = fileList;
            result["isLast"] = isLast;
        }

        /// <summary>正向按区域获取文件元数据</summary>
        /// <param name="result"></param>
        protected void GetFilesByRegion_new(Dictionary<string, object> result)
        {
            int sRegionId;
            if (!int.TryParse(PageHelper.GetFormValue("sRegionId", string.Empty), out sRegionId))
            {
                return;
            }

            int tRegionId;
            if (!int.TryParse(PageHelper.GetFormValue("tRegionId", string.Empty), out tRegionId))
            {
                return;
            }

            var planId = PageHelper.GetFormValue("planId", 0);
            if (planId == 0)
            {
                return;
            }

            //开始的元数据版本号
            int beginFileVerId = PageHelper.GetFormValue("endFileVerId", 22);
            //文件数量
            var PageSize = PageHelper.GetFormValue("PageSize", 20);
            //文件分页数量
            var PageNumber = PageHelper.GetFormValue("PageNumber", 1);
            // Input checks, defaults and response shape match GetFilesByRegion; only the storage
            // query differs, going through GetFileStorageByRegionId_new.
            int iResult = WebsiteUtility.Instance.FDFSManagement.GetFileStorageByRegionId_new(
                planId, sRegionId, tRegionId, PageSize, PageNumber, beginFileVerId, out var isLast, out var fileList
            );
            result["result"] = iResult;
            if (iResult != 0)
                return;

            result["fileList"] = fileList;
            result["isLast"] = isLast;
        }

        protected void CreateAndTriggerPassivePlan(Dictionary<string, object> result)
        {
            var userToken = WebsiteUtility.CurrentUserToken;
            // int.Parse throws on a non-numeric value, and there is no try block here, so such
            // input ends the request with an exception instead of a status code.
            var fileVerId = int.Parse(PageHelper.GetRequestValue("fileVerId"));
            var regionId = int.Parse(PageHelper.GetRequestValue("regionId"));
            var sRegionId = int.Parse(PageHelper.GetRequestValue("sRegionId"));
            var nResult = WebsiteUtility.Instance.RegionSyncManagement.CreateAndTriggerPassivePlan(userToken,
                fileVerId, regionId, sRegionId);
            // The status is returned under "nResult", not the "result" key the other handlers use.
            result["nResult"] = nResult;
        }
    }
}
