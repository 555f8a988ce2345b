using System.Threading.Tasks;
using MelvoZa.Services;
using Quartz;

namespace MelvoZa.UnionSync
{
    /// <summary>
    /// The scheduled task of a union sync plan: runs the plan its task parameter names.
    /// </summary>
    public class UnionSyncJob : IJob
    {
        public Task Execute(IJobExecutionContext context)
        {
            var instance = (IEDoc2Instance)context.Scheduler.Context[CronPlanJob.InstanceKey];
            instance.UnionSyncManagement.RunUnionSyncPlan(int.Parse(context.MergedJobDataMap.GetString(CronPlanJob.TaskParamKey)), 0);
            return Task.CompletedTask;
        }
    }
}
