using System;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using Xunit;

namespace MelvoZa.Tests
{
    /// <summary>
    /// The organisation administrator's undoing of uploads that did not end: one that has ended is not undone.
    /// </summary>
    [Collection("server")]
    public class FileCancelTests
    {
        private readonly ServerFixture server;

        public FileCancelTests(ServerFixture server)
        {
            this.server = server;
        }

        [Fact]
        public async Task FinishedUploadIsNotUndone()
        {
            string admin = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);
            JsonElement uploaded = await server.UploadAsync(admin, 1, "kept" + Guid.NewGuid().ToString("N") + ".txt", Encoding.UTF8.GetBytes("kept"));
            int fileId = uploaded.GetProperty("files")[0].GetProperty("fileId").GetInt32();

            JsonElement undo = await server.WebCoreAsync("OrgnizationManager", "FileCalcelByFileId", admin, ("strFileIds", fileId.ToString()));

            Assert.NotEqual(0, undo.GetProperty("result").GetInt32());
            Assert.Equal("kept", Encoding.UTF8.GetString(await server.DownloadAsync(admin, fileId)));
        }
    }
}
