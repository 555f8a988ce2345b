using System;
using System.Linq;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using Xunit;

namespace MelvoZa.Tests
{
    /// <summary>
    /// The WebClient lists of publications: the user's own, all of them by name and expiry, and the files of a code.
    /// The publications are written to the database as the publishing handlers would.
    /// </summary>
    [Collection("server")]
    public class PublishListTests
    {
        private readonly ServerFixture server;

        public PublishListTests(ServerFixture server)
        {
            this.server = server;
        }

        [Fact]
        public async Task PublicationsAreListedByOwnerNameExpiryAndCode()
        {
            string token = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);
            int adminId = Convert.ToInt32(await server.ExecuteScalarAsync("SELECT IdentityId FROM UserModel WHERE Account = 'admin'"));
            string name = "p" + Guid.NewGuid().ToString("N");
            int first = (await server.UploadAsync(token, 1, name + "1.txt", Encoding.UTF8.GetBytes("a"))).GetProperty("files")[0].GetProperty("fileId").GetInt32();
            int second = (await server.UploadAsync(token, 1, name + "2.txt", Encoding.UTF8.GetBytes("b"))).GetProperty("files")[0].GetProperty("fileId").GetInt32();
            await InsertAsync(name + "c", 2, first, 1, name + " files", adminId, 10);
            await InsertAsync(name + "d", 1, 1, 1, name + " folder", adminId, -1);
            await server.ExecuteAsync($"INSERT INTO DmsPublishFile (Publish_Code, FileId) VALUES ('{name}c', {first}), ('{name}c', {second})");

            JsonElement own = await server.WebCoreAsync("WebClient", "GetPublishFiles", token, ("pageNum", "1"), ("pageSize", "50"));
            Assert.Contains(own.GetProperty("files").EnumerateArray(), f => f.GetProperty("Publish_Code").GetString() == name + "c");
            Assert.Contains(own.GetProperty("folders").EnumerateArray(), f => f.GetProperty("Publish_Code").GetString() == name + "d" && f.GetProperty("PublishSurplusTimeOriginal").GetString() == "0");

            JsonElement expired = await QueryAsync(token, name, "1");
            Assert.Equal(1, expired.GetProperty("totalCount").GetInt32());
            Assert.Equal(name + "d", Assert.Single(expired.GetProperty("folders").EnumerateArray()).GetProperty("Publish_Code").GetString());
            JsonElement all = await QueryAsync(token, name, "0");
            Assert.Equal(2, all.GetProperty("totalCount").GetInt32());
            Assert.Equal(first, Assert.Single(all.GetProperty("files").EnumerateArray()).GetProperty("id").GetInt32());

            JsonElement files = await server.WebCoreAsync("WebClient", "GetMyPublishFilesList", token, ("code", name + "c"));
            Assert.Equal(new[] { name + "1.txt", name + "2.txt" }, files.GetProperty("filePublicList").EnumerateArray().Select(f => f.GetProperty("Publish_Name").GetString()).OrderBy(n => n, StringComparer.Ordinal));
            Assert.Empty((await server.WebCoreAsync("WebClient", "GetMyPublishFilesList", token, ("code", "none"))).GetProperty("filePublicList").EnumerateArray());
        }

        private Task<JsonElement> QueryAsync(string token, string name, string isOverdue)
        {
            return server.WebCoreAsync("WebClient", "GetPublishFilesByQuery", token, ("pageNum", "1"), ("pageSize", "10"), ("userId", "0"), ("isOverdue", isOverdue),
                ("fileName", name), ("orderField", "Publish_Name"), ("orderDesc", "false"));
        }

        private Task InsertAsync(string code, int docType, int docId, int folderId, string publishName, int userId, int days)
        {
            return server.ExecuteAsync("INSERT INTO DmsPublish (Publish_Code, Publish_DocType, Publish_DocId, Publish_DocNum, FolderId, Publish_Name, UserId, UserName, Publish_BeginTime, "
                + "Publish_EndTime, Publish_Permission, PublishAuthType, Publish_Recursive, Publish_DownLoadTime, Publish_PreviewTimes) "
                + $"VALUES ('{code}', {docType}, {docId}, 1, {folderId}, '{publishName}', {userId}, 'admin', NOW() - INTERVAL 2 DAY, NOW() + INTERVAL {days} DAY, 1, 1, 0, -1, -1)");
        }
    }
}
