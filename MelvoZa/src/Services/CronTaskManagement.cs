using System;
using System.Collections.Generic;
using System.Linq;
using MelvoZa.Common;
using MelvoZa.CronTask;
using MelvoZa.Data.DataEntities;

namespace MelvoZa.Services
{
    /// <summary>
    /// Scheduled plans and their tasks (tables DmsCronPlan, DmsCronTask); the scheduler management runs them.
    /// </summary>
    public interface ICronTaskManagement
    {
        int AddCronPlan(string token, EDoc2CronPlan plan, out int planId, out int jobId);

        int UpdateCronPlan(string token, EDoc2CronPlan plan);

        int RemoveCronPlan(string token, int planId);

        int GetPageList(int pageNum, int pageSize, out int totalCount, out List<EDoc2CronPlan> plans);

        int AddCronTask(string token, EDoc2CronTask task, out int taskId);

        int UpdateCronTask(string token, EDoc2CronTask task);

        int GetListByPlanId(int planId, int pageNum, int pageSize, out int totalCount, out List<EDoc2CronTask> tasks);

        int GetCronTask(int taskId, out EDoc2CronTask task);
    }

    public class CronTaskManagement : EDoc2ServiceBase, ICronTaskManagement, IBaseManagement
    {
        /// <summary>
        /// Adds a plan (Unsuccessful without a name); its scheduler job has the plan's id and runs while it is enabled.
        /// </summary>
        public int AddCronPlan(string token, EDoc2CronPlan plan, out int planId, out int jobId)
        {
            planId = jobId = 0;
            if (string.IsNullOrWhiteSpace(plan.PlanName))
            {
                return (int)EDocErrorCode.Unsuccessful;
            }
            var entity = new DmsCronPlanDataEntity { PlanName = plan.PlanName, Description = plan.Description, JobCron = plan.JobCron, IsEnabled = plan.IsEnabled };
            planId = jobId = Convert.ToInt32(_instance.DataProviderManager.DmsCronPlanDataProvider.Insert(entity));
            _instance.SchedulerManagement.Schedule(planId);
            return 0;
        }

        public int UpdateCronPlan(string token, EDoc2CronPlan plan)
        {
            DmsCronPlanDataEntity entity = _instance.DataProviderManager.DmsCronPlanDataProvider.SelectByPrimaryKeys(plan.PlanId);
            if (entity == null || string.IsNullOrWhiteSpace(plan.PlanName))
            {
                return (int)EDocErrorCode.Unsuccessful;
            }
            entity.PlanName = plan.PlanName;
            entity.Description = plan.Description;
            entity.JobCron = plan.JobCron;
            entity.IsEnabled = plan.IsEnabled;
            _instance.DataProviderManager.DmsCronPlanDataProvider.Update(entity);
            _instance.SchedulerManagement.Schedule(entity.PlanId);
            return 0;
        }

        /// <summary>
        /// Deletes the plan with its tasks and its scheduler job.
        /// </summary>
        public int RemoveCronPlan(string token, int planId)
        {
            DmsCronPlanDataEntity entity = _instance.DataProviderManager.DmsCronPlanDataProvider.SelectByPrimaryKeys(planId);
            if (entity == null)
            {
                return (int)EDocErrorCode.Unsuccessful;
            }
            foreach (DmsCronTaskDataEntity task in _instance.DataProviderManager.DmsCronTaskDataProvider.Query(t => t.PlanId == planId))
            {
                _instance.DataProviderManager.DmsCronTaskDataProvider.Delete(task);
            }
            _instance.DataProviderManager.DmsCronPlanDataProvider.Delete(entity);
            _instance.SchedulerManagement.Schedule(planId);
            return 0;
        }

        /// <summary>
        /// A page of the plans (pageNum from 1; pageSize 0 for all), with the total count.
        /// </summary>
        public int GetPageList(int pageNum, int pageSize, out int totalCount, out List<EDoc2CronPlan> plans)
        {
            IList<DmsCronPlanDataEntity> all = _instance.DataProviderManager.DmsCronPlanDataProvider.Select();
            totalCount = all.Count;
            plans = Page(all.OrderBy(p => p.PlanId), pageNum, pageSize).Select(ToPlan).ToList();
            return 0;
        }

        /// <summary>
        /// Adds a task to a plan (Unsuccessful when the plan does not stand).
        /// </summary>
        public int AddCronTask(string token, EDoc2CronTask task, out int taskId)
        {
            taskId = 0;
            if (_instance.DataProviderManager.DmsCronPlanDataProvider.SelectByPrimaryKeys(task.PlanId) == null)
            {
                return (int)EDocErrorCode.Unsuccessful;
            }
            var entity = new DmsCronTaskDataEntity { PlanId = task.PlanId, TaskName = task.TaskName, TaskAssembly = task.TaskAssembly, TaskParam = task.TaskParam, IsEnabled = task.IsEnabled };
            taskId = Convert.ToInt32(_instance.DataProviderManager.DmsCronTaskDataProvider.Insert(entity));
            return 0;
        }

        public int UpdateCronTask(string token, EDoc2CronTask task)
        {
            DmsCronTaskDataEntity entity = _instance.DataProviderManager.DmsCronTaskDataProvider.SelectByPrimaryKeys(task.TaskId);
            if (entity == null)
            {
                return (int)EDocErrorCode.Unsuccessful;
            }
            entity.TaskName = task.TaskName;
            entity.TaskAssembly = task.TaskAssembly;
            entity.TaskParam = task.TaskParam;
            entity.IsEnabled = task.IsEnabled;
            _instance.DataProviderManager.DmsCronTaskDataProvider.Update(entity);
            return 0;
        }

        public int GetListByPlanId(int planId, int pageNum, int pageSize, out int totalCount, out List<EDoc2CronTask> tasks)
        {
            IList<DmsCronTaskDataEntity> all = _instance.DataProviderManager.DmsCronTaskDataProvider.Query(t => t.PlanId == planId);
            totalCount = all.Count;
            tasks = Page(all.OrderBy(t => t.TaskId), pageNum, pageSize).Select(ToTask).ToList();
            return 0;
        }

        public int GetCronTask(int taskId, out EDoc2CronTask task)
        {
            DmsCronTaskDataEntity entity = _instance.DataProviderManager.DmsCronTaskDataProvider.SelectByPrimaryKeys(taskId);
            task = entity == null ? null : ToTask(entity);
            return entity == null ? (int)EDocErrorCode.Unsuccessful : 0;
        }

        private static IEnumerable<T> Page<T>(IEnumerable<T> items, int pageNum, int pageSize)
        {
            return pageSize <= 0 ? items : items.Skip(Math.Max(pageNum - 1, 0) * pageSize).Take(pageSize);
        }

        private static EDoc2CronPlan ToPlan(DmsCronPlanDataEntity entity)
        {
            return new EDoc2CronPlan { PlanId = entity.PlanId, JobId = entity.PlanId, PlanName = entity.PlanName, Description = entity.Description, JobCron = entity.JobCron, IsEnabled = entity.IsEnabled, LastFireTime = entity.LastFireTime };
        }

        private static EDoc2CronTask ToTask(DmsCronTaskDataEntity entity)
        {
            return new EDoc2CronTask { TaskId = entity.TaskId, PlanId = entity.PlanId, TaskName = entity.TaskName, TaskAssembly = entity.TaskAssembly, TaskParam = entity.TaskParam, IsEnabled = entity.IsEnabled, LastRunTime = entity.LastRunTime, LastRunResult = entity.LastRunResult };
        }
    }
}
