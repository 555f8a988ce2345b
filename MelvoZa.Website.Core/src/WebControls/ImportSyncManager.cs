using MelvoZa.ImportSync;
using MelvoZa.Package.Log;
using MelvoZa.Website.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using MelvoZa.FDFS;

namespace MelvoZa.Website.WebControls
{
    public class ImportSyncManager : RichClientControl
    {
        private const string importServerName = "HistoryImport";

        #region  导入同步计划

        /// <summary>
        /// 添加导入同步计划
        /// </summary>
        /// <param name="result"></param>
        protected void AddImportSyncPlan(Dictionary<string, object> result)
        {
            var userToken = WebsiteUtility.CurrentUserToken;
            var jsonImportSyncPlan = PageHelper.GetFormValue("jsonImportSyncPlan");
            var sourceDir = PageHelper.GetFormValue("sourceDirId", 0);
            var targetDir = PageHelper.GetFormValue("targetDirId", 0);
            var errorCode = 0;
            try
            {
                var model = JsonConvert.DeserializeObject<EDoc2ImportSyncPlan>(jsonImportSyncPlan.ToString());
                if (model == null)
                    model = new EDoc2ImportSyncPlan();
                if (sourceDir == 0 || targetDir == 0)
                {
                    result.Add("result", 5003);
                    return;
                }

                errorCode = WebsiteUtility.Instance.RegionStorageManagement.GetRegionStorageByRegionId(sourceDir, out IList<EDoc2RegionStorage> storageList);
                if (errorCode != 0)
                {
                    result.Add("result", errorCode);
                    return;
                }
                if (storageList.Count == 0)
                {
                    result.Add("result", 5005);
                    return;
                }

                model.SourceDirId = sourceDir;
                model.TargetDirId = targetDir;
                errorCode = WebsiteUtility.Instance.ImportSyncManagement.AddImportSyncPlan(userToken, model, out int planId, out int jobId);
                result.Add("result", errorCode);
                result.Add("planId", planId);
                result.Add("jobId", jobId);

            }
            catch (Exception ex)
            {
                LogManager.Error("", ex.Message);
                result.Add("result", 7);
            }
        }

        /// <summary>
        /// 删除导入同步计划
        /// </summary>
        /// <param name="result"></param>
        protected void RemoveImportSyncPlan(Dictionary<string, object> result)
        {
            var userToken = WebsiteUtility.CurrentUserToken;
            var planId = PageHelper.GetFormValue("planId", 0);
            try
            {
                var itemCode = WebsiteUtility.Instance.ImportSyncManagement.RemoveImportSyncPlan(userToken, planId);
                result.Add("result", itemCode);
            }
            catch (Exception)
            {
                result.Add("result", 7);
            }
        }

        /// <summary>
        /// 获取所有同步计划
        /// </summary>
        /// <param name="result"></param>
        protected void GetAllImportSyncPlan(Dictionary<string, object> result = null)
        {
            try
            {
                var errcode = WebsiteUtility.Instance.ImportSyncManagement.GetImportSyncPlanList(out var plans);
                result.Add("result", errcode);
                if (errcode == 0 && plans != null && plans.Count > 0)
                {
                    var datas = new List<EDoc2ImportSyncPlan>();
                    foreach (var item in plans)
                    {
                        var sourceDirId = item.SourceDirId;
                        var targetDirId = item.TargetDirId;
                        errcode = WebsiteUtility.Instance.RegionStorageManagement.GetRegionStorageByRegionId(targetDirId, out var storageList);
                        var isInvalid = false;
                        if (storageList.Count > 0)
                        {
                            var fdfsStorage = storageList.Where(a => a.FileStorageType == FileStorageType.FDFSDisk).FirstOrDefault();
                            if (fdfsStorage != null && fdfsStorage.StorageStatus == RegionStorageStatus.Valid)
                            {
                                isInvalid = true;
                            }
                        }
                        item.TargetServerIsEnabled = isInvalid;
                        errcode = WebsiteUtility.Instance.RegionManagement.GetRegionById(targetDirId, out var region);
                        if (errcode == 0 && region != null)
                        {
                            item.TargetServerName = region.RegionName;
                        }
                        sourceDirId = storageList.Where(a => a.FileStorageType == FileStorageType.FDFSDisk && a.StorageType == RegionStorageType.SharedFolder).FirstOrDefault()?.StorageId ?? sourceDirId;
                        var totalCount = WebsiteUtility.Instance.ImportSyncManagement.GetLogCountByPlanId(item.PlanId, sourceDirId);
                        item.SyncSuccessCount = totalCount.Item1;
                        item.PlanSyncFilesCount = totalCount.Item1 + totalCount.Item2;
                        //检查是否执行中任务
                        WebsiteUtility.Instance.ImportSyncManagement.CheckExistSyncingTask(item.PlanId, out var hasTask, out var task);
                        item.TaskStatus = hasTask;

                        datas.Add(item);
                    }
                    result.Add("plans", datas);
                }
            }
            catch (Exception)
            {
                result["result"] = 7;
            }
        }

        /// <summary>
        /// 获取同步计划
        /// </summary>
        /// <param name="result"></param>
        protected void GetImportSyncPlan(Dictionary<string, object> result)
        {
            var planId = PageHelper.GetFormValue("planId", 0);
            try
            {
                var errorCode = WebsiteUtility.Instance.ImportSyncManagement.GetImportSyncPlanById(planId, out var plan);
                result.Add("result", errorCode);
                if (errorCode == 0)
                {
                    result.Add("data", plan);
                }
            }
            catch (Exception)
            {
                result["result"] = 7;
            }
        }

        #endregion

        #region 导入同步任务
        protected void CreateImportSyncTask(Dictionary<string, object> result)
        {
            var userToken = WebsiteUtility.CurrentUserToken;
            var jsonImportSyncTask = PageHelper.GetFormValue("jsonImportSyncTask");
            try
            {
                var model = JsonConvert.DeserializeObject<EDoc2ImportSyncTask>(jsonImportSyncTask.ToString());
                var errorCode = WebsiteUtility.Instance.ImportSyncManagement.AddImportSyncTask(userToken, model, out int taskId);
                result.Add("result", errorCode);
                result.Add("taskId", taskId);
            }
            catch (Exception)
            {
                result.Add("result", 7);
            }
        }
        protected void UpdateImportSyncTask(Dictionary<string, object> result)
        {
            var userToken = WebsiteUtility.CurrentUserToken;
            var jsonImportSyncTask = PageHelper.GetFormValue("jsonImportSyncTask");
            try
            {
                var model = JsonConvert.DeserializeObject<EDoc2ImportSyncTask>(jsonImportSyncTask.ToString());
                if (model.TaskId == 0)
                {
                    result["result"] = 7;
                    return;
                }

                var errorCode = WebsiteUtility.Instance.ImportSyncManagement.UpdateImportSyncTask(userToken, model);
                result.Add("result", errorCode);
            }
            catch (Exception ex)
            {
                result.Add("msg", ex.Message);
                result.Add("result", 1);
            }
        }
        /// <summary>
        /// 检查同步计划是否存在未完成的同步任务
        /// </summary>
        /// <param name="result"></param>
        protected void CheckExistSyncingTask(Dictionary<string, object> result)
        {
            var planId = PageHelper.GetFormValue("planId", 0);
            if (planId == 0)
            {
                result["exists"] = false;
                return;
            }
            WebsiteUtility.Instance.ImportSyncManagement.CheckExistSyncingTask(planId, out bool exists, out EDoc2ImportSyncTask task);
            result["exists"] = exists;
            if (exists && task != null)
            {
                result["task"] = task;
            }
            return;
        }
        /// <summary>
        /// 获取同步计划正在运行的同步任务
        /// </summary>
        /// <param name="result"></param>
        protected void GetRunningImportSyncTaskByPlanId(Dictionary<string, object> result)
        {

            var planId = PageHelper.GetFormValue("planId", 0);
            if (planId == 0)
            {
                result["result"] = 7;
                return;
            }

            var errorCode = WebsiteUtility.Instance.ImportSyncManagement.GetRunningImportSyncTaskByPlanId(planId, out EDoc2ImportSyncTask importsynctask);
            result["result"] = errorCode;
            if (importsynctask != null)
            {
                result["task"] = importsynctask;
            }
            return;
        }
        /// <summary>
        /// 获取同步计划的任务列表
        /// </summary>
        /// <param name="result"></param>
        protected void GetImportSyncTaskListByPlanId(Dictionary<string, object> result)
        {

            var planId = PageHelper.GetFormValue("planId", 2);
            if (planId == 0)
            {
                result["result"] = 7;
                return;
            }
            var pageNum = PageHelper.GetFormValue("pageNum", 0);
            var pageSize = PageHelper.GetFormValue("pageSize", 5);

            var comd = WebsiteUtility.Instance.ImportSyncManagement.GetImportSyncTaskListByPlanId(planId, pageNum, pageSize, out var totalCount, out var importSyncTasklist);
            result["result"] = comd;
            result["totalCount"] = totalCount;
            if (importSyncTasklist != null)
            {
                result["data"] = importSyncTasklist;
            }
        }
        protected void GetFistImportSyncTaskByPlanId(Dictionary<string, object> result)
        {
            var planId = PageHelper.GetFormValue("planId", 0);
            if (planId == 0)
            {
                result["result"] = 7;
                return;
            }
            var errorCode = WebsiteUtility.Instance.ImportSyncManagement.GetFirstTaskByPlanId(planId, out EDoc2ImportSyncTask importsynctask);
            result["result"] = errorCode;
            if (importsynctask != null)
            {
                result["task"] = importsynctask;
            }
            return;
        }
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
            WebsiteUtility.Instance.ImportSyncManagement.GetTaskCompletedAndFailedFileCount(taskId, out var completedCount, out var failedCount);
            result["completedCount"] = completedCount;
            result["failedCount"] = failedCount;
            return;
        }
        #endregion

        #region 导入同步日志
        protected void CreateImportSyncLog(Dictionary<string, object> result)
        {
            var userToken = WebsiteUtility.CurrentUserToken;
            var jsonImportSyncLog = PageHelper.GetFormValue("jsonImportSyncLog");
            try
            {
                var model = JsonConvert.DeserializeObject<EDoc2ImportSyncLog>(jsonImportSyncLog.ToString());
                var errorCode = WebsiteUtility.Instance.ImportSyncManagement.AddImportSyncLog(userToken, model, out string logId);
                result.Add("result", errorCode);
                result.Add("logId", logId);
            }
            catch (Exception)
            {
                result.Add("result", 7);
            }
        }

        public void GetLastLogByPlanId(Dictionary<string, object> result)
        {
            var planId = PageHelper.GetFormValue("planId", 0);
            var comd = WebsiteUtility.Instance.ImportSyncManagement.GetLastLogByPlanId(planId, out var log);
            result["result"] = comd;
            if (comd == 0 && log != null)
            {
                result["data"] = log;
            }
        }

        public void GetSyncLogByTaskId(Dictionary<string, object> result)
        {
            var data = PageHelper.GetFormValue("data");
            var logSearch = JsonConvert.DeserializeObject<Edoc2ImportSyncLogSearch>(data.ToString());
            var comd = WebsiteUtility.Instance.ImportSyncManagement.GetSyncLogByTaskId(logSearch, out var totalCount, out var logList);
            result["result"] = comd;
            result["totalCount"] = totalCount;
            if (comd == 0)
            {
                //数据处理,去顶层资料库根目录名称
                if (logList.Count > 0)
                {
                    logList.ForEach(d => d.FilePath = CommonHelper.ReplacetopFolderName(d.FilePath));
                }
                result["data"] = logList;
            }
        }

        #endregion

        #region 调度计划
        /// <summary>
        /// 检查存宰服务器是否可用
        /// </summary>
        /// <param name="result"></param>
        public void CheckStorageServerIsEnabledByPlanId(Dictionary<string, object> result)
        {
            var planId = PageHelper.GetFormValue("planId", 0);
            var errorCode = WebsiteUtility.Instance.ImportSyncManagement.GetImportSyncPlanById(planId, out var plan);
            if (errorCode != 0 || plan == null)
            {
                result["errorMsg"] = "未找到当前同步计划";
                return;
            }
            var targetDirId = plan.TargetDirId;
            var isEnabled = WebsiteUtility.Instance.StorageManagement.CheckStorageServerIsEnabled(WebsiteUtility.CurrentUserToken, targetDirId);
            result["IsEnabled"] = isEnabled;
            if (!isEnabled)
            {
                result["errorMsg"] = "目标存储服务器已禁用";
                return;
            }
        }


        protected void EnabledScheduler(Dictionary<string, object> result)
        {
            var userToken = WebsiteUtility.CurrentUserToken;
            var jobId = PageHelper.GetFormValue("jobId", 0);
            var isEnabled = PageHelper.GetFormValue("isEnabled", true);
            try
            {
                var errorCode = WebsiteUtility.Instance.SchedulerManagement.EnabledScheduler(jobId, isEnabled, userToken);
                result.Add("result", errorCode);
            }
            catch (Exception)
            {
                result.Add("result", 7);
            }
        }

        protected void UpdateScheduler(Dictionary<string, object> result)
        {
            var userToken = WebsiteUtility.CurrentUserToken;
            var jobId = PageHelper.GetFormValue("jobId", 0);
            var cron = PageHelper.GetFormValue("jobCron", "");
            if (!string.IsNullOrEmpty(cron))
            {
                var isValid = Quartz.CronExpression.IsValidExpression(cron);
                if (!isValid)
                {
                    result.Add("result", 4602);
                    return;
                }
                cron = cron.Trim();
                if (cron.Equals("* * * * * ? *") || cron.Equals("* * * * * ?"))
                {
                    result.Add("result", 4602);
                    return;
                }
                var arry = cron.Split(" ");
                if (arry[0] == "*")
                {
                    cron = "0" + cron.Substring(1);
                }
            }
            try
            {
                var errorCode = WebsiteUtility.Instance.SchedulerManagement.UpdateScheduler(userToken, jobId, cron);
                result.Add("result", errorCode);
            }
            catch (Exception ex)
            {
                LogManager.Error("", ex.Message);
                result.Add("result", 7);
            }
        }

        public void GetLastLogByTaskId(Dictionary<string, object> result)
        {
            var userToken = WebsiteUtility.CurrentUserToken;
            var taskId = PageHelper.GetFormValue("taskId", 0);
            var comd = WebsiteUtility.Instance.ImportSyncManagement.GetLastLogByTaskId(taskId, out var log);
            result["result"] = comd;
            if (comd == 0)
            {
                result["data"] = log;
            }
        }

        //马上开始
        public void InstantOperation(Dictionary<string, object> result)
        {
            var errorCode = 0;
            var userToken = WebsiteUtility.CurrentUserToken;
            var jobId = PageHelper.GetFormValue("jobId", 0);
            var isRun = PageHelper.GetFormValue("isRun", true);
            try
            {
                if (isRun)
                {
                    errorCode = WebsiteUtility.Instance.SchedulerManagement.TriggerScheduler(jobId, userToken);
                }
                else
                {
                    errorCode = WebsiteUtility.Instance.SchedulerManagement.StopScheduler(jobId, userToken);
                }
                result.Add("result", errorCode);
            }
            catch (Exception)
            {
                result.Add("result", 7);
            }
        }
        public void GetSchedulerForCron(Dictionary<string, object> result)
        {
            var jobId = PageHelper.GetFormValue("jobId", 0);
            try
            {
                var errorCode = WebsiteUtility.Instance.SchedulerManagement.GetSchedulerByJobId(jobId, out var scheduler);
                result.Add("result", errorCode);
                result.Add("data", scheduler);
            }
            catch (Exception)
            {
                result.Add("result", 7);
            }
        }
        #endregion

        #region 历史记录导入
        /// <summary>
        /// 获取Dms_filever表数据总数
        /// </summary>
        /// <param name="result"></param>
        protected void GetFileVerCountByDirId(Dictionary<string, object> result)
        {
            var dirId = PageHelper.GetFormValue("dirId", 0);
            if (dirId == 0)
            {
                result["result"] = 7;
                return;
            }
            int totalCount = WebsiteUtility.Instance.ImportSyncManagement.GetFileVerCountByDirId(dirId);
            result["result"] = totalCount;
        }

        /// <summary>
        /// 获取导入日志
        /// </summary>
        /// <param name="result"></param>
        protected void GetSyncLog(Dictionary<string, object> result)
        {
            var dirId = PageHelper.GetFormValue("dirId", 0);
            var pageSize = PageHelper.GetFormValue("pageSize", 0);
            if (dirId == 0 || pageSize == 0)
            {
                result["result"] = 7;
                return;
            }
            var errorCode = WebsiteUtility.Instance.ImportSyncManagement.GetSyncLog(pageSize, dirId, out var filever);
            result["result"] = errorCode;
            if (filever != null)
            {
                result["data"] = filever;
            }
        }

        /// <summary>
        /// 修改文件路径
        /// </summary>
        /// <param name="result"></param>
        protected void UpdateFileVerDirId(Dictionary<string, object> result)
        {
            var fileVerId = PageHelper.GetFormValue("fileVerId", 0);
            if (fileVerId == 0)
            {
                result["result"] = 7;
                return;
            }
            var errorCode = WebsiteUtility.Instance.ImportSyncManagement.UpdateFileVerDirId(fileVerId);
            result["result"] = errorCode;


        }

        #endregion

        #region 导入文件存储目录
        /// <summary>
        /// 获取已被使用的存储目录,历史记录目录
        /// </summary>
        /// <param name="result"></param>
        public void GetUsedStorageDirectory(Dictionary<string, object> result)
        {
            try
            {
                var regionId = PageHelper.GetFormValue("regionId", 1);
                var storageDirectory = WebsiteUtility.Instance.ImportSyncManagement.GetUsedStorageDirectory(regionId);
                result.Add("storageDirectory", storageDirectory);
                result.Add("result", 0);
            }
            catch (Exception)
            {
                result["result"] = 1;
            }
        }
        /// <summary>
        /// 获取导入源目录
        /// </summary>
        /// <param name="result"></param>
        public void GetImportStorageDirectory(Dictionary<string, object> result)
        {
            try
            {
                var regionId = PageHelper.GetFormValue("regionId", 1);
                var storageDirectory = WebsiteUtility.Instance.ImportSyncManagement.GetImportStorageDirectory(regionId);
                result.Add("storageDirectory", storageDirectory);
                result.Add("result", 0);
            }
            catch (Exception)
            {
                result["result"] = 1;
            }
        }

        #endregion
    }
}
