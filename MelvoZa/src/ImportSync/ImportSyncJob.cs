using System.Threading.Tasks;
using MelvoZa.Services;
using Quartz;

namespace MelvoZa.ImportSync
{
    /// <summary>
    /// The scheduled task of an import plan: runs the plan its task parameter names.
    /// </summary>
    public class ImportSyncJob : IJob
    {
        public Task Execute(IJobExecutionContext context)
        {
            var instance = (IEDoc2Instance)context.Scheduler.Context[CronPlanJob.InstanceKey];
            instance.ImportSyncManagement.RunImportSyncPlan(int.Parse(context.MergedJobDataMap.GetString(CronPlanJob.TaskParamKey)));
            return Task.CompletedTask;
        }
    }
}
