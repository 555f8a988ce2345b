using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using Xunit;

namespace MelvoZa.Tests
{
    /// <summary>
    /// The scheduled plans of CronTaskManager on the Quartz scheduler.
    /// </summary>
    [Collection("server")]
    public class ScheduledTaskTests
    {
        private readonly ServerFixture server;

        public ScheduledTaskTests(ServerFixture server)
        {
            this.server = server;
        }

        [Fact]
        public async Task TaskThatARegionSyncPlanRegistersIsListedAndOnceDisabledListedDisabled()
        {
            string token = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);
            JsonElement added = await WebCore.PostAsync(server, token, "module", "RegionSyncManager", "fun", "AddRegionSyncPlan", "jsonRegionSyncPlan", "{\"PlanName\":\"Copy\",\"SourceRegionId\":1,\"TargetRegionId\":1}");
            int jobId = added.GetProperty("jobId").GetInt32();

            await WebCore.PostAsync(server, token, "module", "CronTaskManager", "fun", "EnabledScheduler", "jobId", jobId.ToString(), "isEnabled", "true");
            JsonElement enabled = await PlanAsync(token, jobId);
            JsonElement disabled = await WebCore.PostAsync(server, token, "module", "CronTaskManager", "fun", "EnabledScheduler", "jobId", jobId.ToString(), "isEnabled", "false");

            Assert.Equal("RegionSync " + added.GetProperty("planId").GetInt32(), enabled.GetProperty("PlanName").GetString());
            Assert.True(enabled.GetProperty("IsEnabled").GetBoolean());
            Assert.Equal(0, disabled.GetProperty("result").GetInt32());
            Assert.False((await PlanAsync(token, jobId)).GetProperty("IsEnabled").GetBoolean());
        }

        [Fact]
        public async Task CronExpressionFiringEverySecondIsRefused()
        {
            string token = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);
            int jobId = (await AddPlanAsync(token, "Every second")).GetProperty("jobId").GetInt32();

            JsonElement everySecond = await WebCore.PostAsync(server, token, "module", "CronTaskManager", "fun", "UpdateScheduler", "jobId", jobId.ToString(), "jobCron", "* * * * * ?");
            JsonElement invalid = await WebCore.PostAsync(server, token, "module", "CronTaskManager", "fun", "UpdateScheduler", "jobId", jobId.ToString(), "jobCron", "not a cron");

            Assert.Equal(4602, everySecond.GetProperty("result").GetInt32());
            Assert.Equal(4602, invalid.GetProperty("result").GetInt32());
            Assert.Equal("0 0 2 * * ?", (await PlanAsync(token, jobId)).GetProperty("JobCron").GetString());
        }

        [Fact]
        public async Task PlanRunNowRunsItsTasks()
        {
            string token = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);
            int jobId = (await AddPlanAsync(token, "Run now")).GetProperty("jobId").GetInt32();
            await WebCore.PostAsync(server, token, "module", "CronTaskManager", "fun", "AddTask", "data", "{\"PlanId\":" + jobId + ",\"TaskName\":\"missing\",\"TaskAssembly\":\"No.Such.Job\",\"IsEnabled\":true}");

            JsonElement run = await WebCore.PostAsync(server, token, "module", "CronTaskManager", "fun", "InstantOperation", "jobId", jobId.ToString(), "isRun", "true");
            JsonElement task = default;
            for (int i = 0; i < 50 && task.ValueKind != JsonValueKind.Object; i++)
            {
                await Task.Delay(200);
                JsonElement tasks = await WebCore.PostAsync(server, token, "module", "CronTaskManager", "fun", "GetListByPlanId", "planId", jobId.ToString());
                task = tasks.GetProperty("data").EnumerateArray().FirstOrDefault(t => t.GetProperty("LastRunResult").ValueKind == JsonValueKind.String);
            }

            Assert.Equal(0, run.GetProperty("result").GetInt32());
            Assert.Equal("Unknown task type: No.Such.Job", task.GetProperty("LastRunResult").GetString());
        }

        private Task<JsonElement> AddPlanAsync(string token, string name)
        {
            return WebCore.PostAsync(server, token, "module", "CronTaskManager", "fun", "AddPlan", "data", "{\"PlanName\":\"" + name + "\",\"JobCron\":\"0 0 2 * * ?\",\"IsEnabled\":true}");
        }

        private async Task<JsonElement> PlanAsync(string token, int jobId)
        {
            JsonElement list = await WebCore.PostAsync(server, token, "module", "CronTaskManager", "fun", "GetPageList", "pageNum", "1", "pageSize", "0");
            return list.GetProperty("plans").EnumerateArray().Single(p => p.GetProperty("JobId").GetInt32() == jobId);
        }
    }
}
