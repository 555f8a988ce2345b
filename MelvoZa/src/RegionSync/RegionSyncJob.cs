using System.Threading.Tasks;
using MelvoZa.Services;
using Quartz;

namespace MelvoZa.RegionSync
{
    /// <summary>
    /// The scheduled task of a region synchronisation plan: runs the plan its task parameter names.
    /// </summary>
    public class RegionSyncJob : IJob
    {
        public Task Execute(IJobExecutionContext context)
        {
            var instance = (IEDoc2Instance)context.Scheduler.Context[CronPlanJob.InstanceKey];
            instance.RegionSyncManagement.RunRegionSyncPlan(int.Parse(context.MergedJobDataMap.GetString(CronPlanJob.TaskParamKey)));
            return Task.CompletedTask;
        }
    }
}
