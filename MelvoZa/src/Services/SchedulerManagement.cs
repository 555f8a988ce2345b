using System;
using System.Threading.Tasks;
using MelvoZa.Common;
using MelvoZa.Data.DataEntities;
using Quartz;
using Quartz.Impl;

namespace MelvoZa.Services
{
    /// <summary>
    /// Runs the scheduled plans on a Quartz scheduler: each plan is a job (key "plan{id}") with a cron trigger while it
    /// is enabled and its cron expression is valid.
    /// </summary>
    public interface ISchedulerManagement
    {
        int EnabledScheduler(int jobId, bool isEnabled, string token);

        int UpdateScheduler(string token, int jobId, string jobCron);

        int TriggerScheduler(int jobId, string token, string data = null);

        int StopScheduler(int jobId, string token);

        /// <summary>
        /// Makes the plan's job and trigger follow what is stored for the plan.
        /// </summary>
        void Schedule(int planId);

        int GetSchedulerByJobId(int jobId, out DmsCronPlanDataEntity scheduler);

        /// <summary>
        /// Adds a plan, not yet enabled, whose one task runs the job type with the parameter; answers the plan's id.
        /// </summary>
        int AddJob(string planName, string description, Type jobType, string taskParam);

        /// <summary>
        /// Deletes the plan with its tasks and takes its job off the scheduler.
        /// </summary>
        void RemoveJob(int jobId);
    }

    public class SchedulerManagement : EDoc2ServiceBase, ISchedulerManagement, IBaseManagement
    {
        private IScheduler scheduler;

        /// <summary>
        /// Starts the scheduler and schedules the stored plans.
        /// </summary>
        public override void Initialize(IEDoc2Instance instance)
        {
            base.Initialize(instance);
            scheduler = new StdSchedulerFactory(new System.Collections.Specialized.NameValueCollection { ["quartz.scheduler.instanceName"] = "MelvoZa." + instance.Name }).GetScheduler().Result;
            scheduler.Context[CronPlanJob.InstanceKey] = instance;
            scheduler.Start().Wait();
            foreach (DmsCronPlanDataEntity plan in instance.DataProviderManager.DmsCronPlanDataProvider.Select())
            {
                Schedule(plan.PlanId);
            }
        }

        public int EnabledScheduler(int jobId, bool isEnabled, string token)
        {
            DmsCronPlanDataEntity plan = _instance.DataProviderManager.DmsCronPlanDataProvider.SelectByPrimaryKeys(jobId);
            if (plan == null)
            {
                return (int)EDocErrorCode.Unsuccessful;
            }
            plan.IsEnabled = isEnabled;
            _instance.DataProviderManager.DmsCronPlanDataProvider.Update(plan);
            Schedule(jobId);
            return 0;
        }

        public int UpdateScheduler(string token, int jobId, string jobCron)
        {
            DmsCronPlanDataEntity plan = _instance.DataProviderManager.DmsCronPlanDataProvider.SelectByPrimaryKeys(jobId);
            if (plan == null)
            {
                return (int)EDocErrorCode.Unsuccessful;
            }
            plan.JobCron = jobCron;
            _instance.DataProviderManager.DmsCronPlanDataProvider.Update(plan);
            Schedule(jobId);
            return 0;
        }

        /// <summary>
        /// Runs the plan now, enabled or not.
        /// </summary>
        public int TriggerScheduler(int jobId, string token, string data)
        {
            if (_instance.DataProviderManager.DmsCronPlanDataProvider.SelectByPrimaryKeys(jobId) == null)
            {
                return (int)EDocErrorCode.Unsuccessful;
            }
            JobKey key = JobKeyOf(jobId);
            if (!scheduler.CheckExists(key).Result)
            {
                scheduler.AddJob(NewJob(jobId, true), true).Wait();
            }
            scheduler.TriggerJob(key).Wait();
            return 0;
        }

        /// <summary>
        /// Asks the running plan to stop.
        /// </summary>
        public int StopScheduler(int jobId, string token)
        {
            scheduler.Interrupt(JobKeyOf(jobId)).Wait();
            return 0;
        }

        public void Schedule(int planId)
        {
            JobKey key = JobKeyOf(planId);
            scheduler.DeleteJob(key).Wait();
            DmsCronPlanDataEntity plan = _instance.DataProviderManager.DmsCronPlanDataProvider.SelectByPrimaryKeys(planId);
            if (plan == null || !plan.IsEnabled || string.IsNullOrEmpty(plan.JobCron) || !CronExpression.IsValidExpression(plan.JobCron))
            {
                return;
            }
            ITrigger trigger = TriggerBuilder.Create().WithIdentity("plan" + planId).WithCronSchedule(plan.JobCron).Build();
            scheduler.ScheduleJob(NewJob(planId, false), trigger).Wait();
        }

        /// <summary>
        /// The plan of the job: its cron expression, whether it is enabled, when it last ran.
        /// </summary>
        public int GetSchedulerByJobId(int jobId, out DmsCronPlanDataEntity scheduler)
        {
            scheduler = _instance.DataProviderManager.DmsCronPlanDataProvider.SelectByPrimaryKeys(jobId);
            return scheduler == null ? (int)EDocErrorCode.Unsuccessful : 0;
        }

        public int AddJob(string planName, string description, Type jobType, string taskParam)
        {
            var cronPlan = new DmsCronPlanDataEntity { PlanName = planName, Description = description, IsEnabled = false };
            _instance.DataProviderManager.DmsCronPlanDataProvider.Insert(cronPlan);
            _instance.DataProviderManager.DmsCronTaskDataProvider.Insert(new DmsCronTaskDataEntity
            {
                PlanId = cronPlan.PlanId,
                TaskName = jobType.Name,
                TaskAssembly = jobType.FullName + ", " + jobType.Assembly.GetName().Name,
                TaskParam = taskParam,
                IsEnabled = true
            });
            Schedule(cronPlan.PlanId);
            return cronPlan.PlanId;
        }

        public void RemoveJob(int jobId)
        {
            _instance.DataProviderManager.DmsCronPlanDataProvider.DeleteByPrimaryKeys(jobId);
            foreach (DmsCronTaskDataEntity cronTask in _instance.DataProviderManager.DmsCronTaskDataProvider.Query(t => t.PlanId == jobId))
            {
                _instance.DataProviderManager.DmsCronTaskDataProvider.Delete(cronTask);
            }
            Schedule(jobId);
        }

        private static JobKey JobKeyOf(int planId)
        {
            return new JobKey("plan" + planId);
        }

        private static IJobDetail NewJob(int planId, bool durable)
        {
            return JobBuilder.Create<CronPlanJob>().WithIdentity(JobKeyOf(planId)).UsingJobData(CronPlanJob.PlanIdKey, planId).StoreDurably(durable).Build();
        }
    }

    /// <summary>
    /// The job of a plan: notes when the plan ran, then runs each enabled task by the Quartz job type its TaskAssembly
    /// names (TaskParam in the job data), noting when each ran and how it ended.
    /// </summary>
    public class CronPlanJob : IJob
    {
        public const string InstanceKey = "instance";
        public const string PlanIdKey = "planId";
        public const string TaskParamKey = "taskParam";

        public async Task Execute(IJobExecutionContext context)
        {
            var instance = (IEDoc2Instance)context.Scheduler.Context[InstanceKey];
            int planId = context.MergedJobDataMap.GetInt(PlanIdKey);
            var plans = instance.DataProviderManager.DmsCronPlanDataProvider;
            DmsCronPlanDataEntity plan = plans.SelectByPrimaryKeys(planId);
            if (plan == null)
            {
                return;
            }
            plan.LastFireTime = DateTime.Now;
            plans.Update(plan);
            foreach (DmsCronTaskDataEntity task in instance.DataProviderManager.DmsCronTaskDataProvider.Query(t => t.PlanId == planId && t.IsEnabled))
            {
                context.CancellationToken.ThrowIfCancellationRequested();
                task.LastRunResult = await RunTask(task, context);
                task.LastRunTime = DateTime.Now;
                instance.DataProviderManager.DmsCronTaskDataProvider.Update(task);
            }
        }

        private static async Task<string> RunTask(DmsCronTaskDataEntity task, IJobExecutionContext context)
        {
            Type type = string.IsNullOrEmpty(task.TaskAssembly) ? null : Type.GetType(task.TaskAssembly);
            if (type == null || !typeof(IJob).IsAssignableFrom(type))
            {
                return "Unknown task type: " + task.TaskAssembly;
            }
            try
            {
                context.MergedJobDataMap[TaskParamKey] = task.TaskParam;
                await ((IJob)Activator.CreateInstance(type)).Execute(context);
                return "OK";
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
        }
    }
}
