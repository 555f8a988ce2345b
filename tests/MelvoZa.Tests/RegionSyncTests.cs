using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using Xunit;

namespace MelvoZa.Tests
{
    /// <summary>
    /// Region synchronisation plans, their scheduled runs and the runs and logs the sync worker writes.
    /// </summary>
    [Collection("server")]
    public class RegionSyncTests
    {
        private readonly ServerFixture server;

        public RegionSyncTests(ServerFixture server)
        {
            this.server = server;
        }

        [Fact]
        public async Task PlanRunsAndItsRunsAndLogsAreKept()
        {
            string token = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);
            byte[] content = Encoding.UTF8.GetBytes("region data");
            string verId = (await server.UploadAsync(token, 1, "region.txt", content)).GetProperty("files")[0].GetProperty("fileVerId").GetInt32().ToString();
            JsonElement added = await server.WebCoreAsync("RegionSyncManager", "AddRegionSyncPlan", token, ("jsonRegionSyncPlan", "{\"PlanName\":\"self\",\"SourceRegionId\":1,\"TargetRegionId\":1}"));
            string planId = added.GetProperty("planId").GetInt32().ToString();

            Assert.Equal(0, (await server.WebCoreAsync("RegionSyncManager", "InstantOperation", token, ("jobId", added.GetProperty("jobId").GetInt32().ToString()), ("isRun", "true"))).GetProperty("result").GetInt32());
            JsonElement run = default;
            for (int i = 0; i < 60 && (run.ValueKind != JsonValueKind.Object || run.GetProperty("Status").GetInt32() == 0); i++)
            {
                await Task.Delay(500);
                (await server.WebCoreAsync("RegionSyncManager", "GetLastRegionTaskByPlanId", token, ("planId", planId))).TryGetProperty("task", out run);
            }
            Assert.Equal(1, run.GetProperty("Status").GetInt32());

            string taskId = (await server.WebCoreAsync("RegionSyncManager", "CreateRegionSyncTask", token, ("jsonRegionSyncTask", "{\"PlanId\":" + planId + "}"))).GetProperty("taskId").GetInt32().ToString();
            string md5 = System.Convert.ToHexString(MD5.HashData(content)).ToLowerInvariant();
            string log = "{\"PlanId\":" + planId + ",\"TaskId\":" + taskId + ",\"FileVerId\":" + verId + ",\"ObjectName\":\"region.txt\",\"SyncStatus\":0}";
            Assert.Equal(0, (await server.WebCoreAsync("RegionSyncManager", "CreateRegionSyncLog", token, ("jsonRegionSyncLog", log), ("regionId", "1"), ("fileMd5", md5))).GetProperty("result").GetInt32());
            Assert.Equal(1, (await server.WebCoreAsync("RegionSyncManager", "GetTaskCompletedAndFailedFileCount", token, ("taskId", taskId))).GetProperty("completedCount").GetInt32());
            JsonElement logs = await server.WebCoreAsync("RegionSyncManager", "GetSyncLogLogByTaskId", token, ("data", "{\"TaskId\":" + taskId + "}"));
            Assert.Equal("region.txt", logs.GetProperty("data")[0].GetProperty("ObjectName").GetString());
            Assert.Equal(0, (await server.WebCoreAsync("RegionSyncManager", "UpdateFileEntityMd5", token, ("fileEntityId", "files/" + verId), ("fileMd5", md5))).GetProperty("result").GetInt32());
        }

        [Fact]
        public async Task PlansOfMissingRegionsBadCronsAndUnknownRunsAreRefused()
        {
            string token = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);
            JsonElement added = await server.WebCoreAsync("RegionSyncManager", "AddRegionSyncPlan", token, ("jsonRegionSyncPlan", "{\"SourceRegionId\":1,\"TargetRegionId\":1}"));
            string planId = added.GetProperty("planId").GetInt32().ToString();

            Assert.Equal(3001, (await server.WebCoreAsync("RegionSyncManager", "AddRegionSyncPlan", token, ("jsonRegionSyncPlan", "{\"SourceRegionId\":1,\"TargetRegionId\":999}"))).GetProperty("result").GetInt32());
            Assert.Equal(4602, (await server.WebCoreAsync("RegionSyncManager", "UpdateScheduler", token, ("jobId", added.GetProperty("jobId").GetInt32().ToString()), ("jobCron", "* * * * * ?"))).GetProperty("result").GetInt32());
            Assert.Equal(1, (await server.WebCoreAsync("RegionSyncManager", "UpdateRegionSyncTask", token, ("jsonRegionSyncTask", "{\"PlanId\":" + planId + "}"))).GetProperty("result").GetInt32());
            Assert.Equal(1, (await server.WebCoreAsync("RegionSyncManager", "UpdateFileEntityMd5", token, ("fileEntityId", "files/0"), ("fileMd5", "00"))).GetProperty("result").GetInt32());
            Assert.Equal(0, (await server.WebCoreAsync("RegionSyncManager", "RemoveRegionSyncPlan", token, ("planId", planId))).GetProperty("result").GetInt32());
            Assert.Equal(1, (await server.WebCoreAsync("RegionSyncManager", "RemoveRegionSyncPlan", token, ("planId", planId))).GetProperty("result").GetInt32());
        }

        [Fact]
        public async Task TheMainSiteAnswersABranchSitesLookups()
        {
            string token = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);
            string verId = (await server.UploadAsync(token, 1, "branch.txt", Encoding.UTF8.GetBytes("branch"))).GetProperty("files")[0].GetProperty("fileVerId").GetInt32().ToString();

            JsonElement region = await server.WebCoreAsync("ConversionManager", "GetFileRegionIdByFileVerId", token, ("fileVerId", verId));
            JsonElement decryption = await server.WebCoreAsync("DecryptManager", "IsEnableDecryption", token);

            Assert.Equal(1, region.GetProperty("data").GetInt32());
            Assert.Equal("False", decryption.GetProperty("data").GetString());
        }
    }
}
