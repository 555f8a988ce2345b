using System;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using Xunit;

namespace MelvoZa.Tests
{
    /// <summary>
    /// Union sync plans put the files of a folder into a folder of a union server (here this server, at its own
    /// address) through its union API; their runs and logs, and the refusals.
    /// </summary>
    [Collection("server")]
    public class UnionSyncTests
    {
        private readonly ServerFixture server;

        public UnionSyncTests(ServerFixture server)
        {
            this.server = server;
        }

        [Fact]
        public async Task PlanRunPutsTheFolderFilesIntoTheUnionServerFolder()
        {
            string token = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);
            string syncId = await AddSelfAsync(token);
            string source = await FolderAsync(token, "Source");
            string target = await FolderAsync(token, "Target");
            await server.UploadAsync(token, int.Parse(source), "first.txt", Encoding.UTF8.GetBytes("first"));
            await server.UploadAsync(token, int.Parse(source), "second.txt", Encoding.UTF8.GetBytes("second"));
            string plan = "{\"PlanName\":\"copy\",\"TargetSyncId\":" + syncId + ",\"SourceFolderId\":" + source + ",\"TargetFolderId\":" + target + "}";
            JsonElement added = await server.WebCoreAsync("UnionSyncManager", "CreateUnionSyncPlan", token, ("jsonUnionSyncPlan", plan));

            Assert.Equal(0, (await server.WebCoreAsync("UnionSyncManager", "InstantOperation", token, ("jobId", added.GetProperty("jobId").GetInt32().ToString()))).GetProperty("result").GetInt32());
            JsonElement run = await RunAsync(token, added.GetProperty("planId").GetInt32().ToString());
            Assert.Equal(1, run.GetProperty("TaskStatus").GetInt32());
            Assert.Equal(2, (await server.WebCoreAsync("UnionSyncManager", "GetTaskCompletedAndFailedFileCount", token, ("taskId", run.GetProperty("TaskId").GetInt32().ToString()))).GetProperty("completedCount").GetInt32());
            string children = (await server.WebCoreAsync("WebClient", "GetFolderChildren", token, ("fid", target), ("argsXml", ""))).GetProperty("docListInfo").GetProperty("FilesInfo").ToString();
            Assert.Contains("\"first.txt\"", children);
            Assert.Contains("\"second.txt\"", children);
        }

        [Fact]
        public async Task ServersWithoutAddressPlansWithoutServerUnsignedPutsAndMissingFilesAreRefused()
        {
            string token = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);
            string syncId = await AddSelfAsync(token);

            Assert.Equal(7, (await server.WebCoreAsync("UnionSyncManager", "AddUnionSync", token, ("data", "{\"ServerName\":\"none\"}"))).GetProperty("result").GetInt32());
            Assert.Equal(7, (await server.WebCoreAsync("UnionSyncManager", "CreateUnionSyncPlan", token, ("jsonUnionSyncPlan", "{\"TargetSyncId\":999,\"SourceFolderId\":1,\"TargetFolderId\":1}"))).GetProperty("result").GetInt32());
            Assert.Equal(4602, (await server.WebCoreAsync("UnionSyncManager", "GetTaskeFireTime", token, ("cronStr", "not a cron"), ("numTimes", "1"))).GetProperty("result").GetInt32());
            HttpResponseMessage put = await server.Client.PutAsync("/union?token=wrong&folderId=1&fileName=x.txt&fileSize=1", new ByteArrayContent(new byte[] { 1 }));
            Assert.Equal(4, JsonDocument.Parse(await put.Content.ReadAsStringAsync()).RootElement.GetProperty("ErrorCode").GetInt32());
            string files = "{\"FileIds\":\"999999\",\"PlanName\":\"missing\",\"TargetFolderId\":1,\"TargetSyncId\":" + syncId + "}";
            JsonElement triggered = await server.WebCoreAsync("UnionSyncManager", "TriggerFilePlan", token, ("data", files));
            string taskId = triggered.GetProperty("taskId").GetInt32().ToString();
            JsonElement counts = default;
            for (int i = 0; i < 60 && (counts.ValueKind != JsonValueKind.Object || counts.GetProperty("failedCount").GetInt32() == 0); i++)
            {
                await Task.Delay(500);
                counts = await server.WebCoreAsync("UnionSyncManager", "GetTaskCompletedAndFailedFileCount", token, ("taskId", taskId));
            }
            Assert.Equal(1, counts.GetProperty("failedCount").GetInt32());
        }

        private async Task<string> AddSelfAsync(string token)
        {
            string self = "{\"ServerName\":\"self\",\"SyncServer\":\"" + ServerFixture.BaseUrl + "\",\"ServerUserName\":\"" + ServerFixture.AdminAccount + "\",\"ServerPwd\":\"" + ServerFixture.AdminPassword + "\"}";
            Assert.Equal(0, (await server.WebCoreAsync("UnionSyncManager", "AddUnionSync", token, ("data", self))).GetProperty("result").GetInt32());
            JsonElement list = (await server.WebCoreAsync("UnionSyncManager", "GetUnionSyncList", token)).GetProperty("data");
            return list[list.GetArrayLength() - 1].GetProperty("SyncId").GetInt32().ToString();
        }

        private async Task<string> FolderAsync(string token, string name)
        {
            JsonElement folder = await server.WebCoreAsync("WebClient", "CreateFolder", token, ("parentFolderId", "1"), ("name", name + " " + Guid.NewGuid().ToString("N")));
            return folder.GetProperty("folder").GetProperty("id").GetInt32().ToString();
        }

        private async Task<JsonElement> RunAsync(string token, string planId)
        {
            JsonElement run = default;
            for (int i = 0; i < 60 && (run.ValueKind != JsonValueKind.Object || run.GetProperty("TaskStatus").GetInt32() == 0); i++)
            {
                await Task.Delay(500);
                (await server.WebCoreAsync("UnionSyncManager", "GetLastUnionTaskByPlanId", token, ("planId", planId))).TryGetProperty("task", out run);
            }
            return run;
        }
    }
}
