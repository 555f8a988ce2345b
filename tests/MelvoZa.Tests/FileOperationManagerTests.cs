using System;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using Xunit;

namespace MelvoZa.Tests
{
    /// <summary>
    /// The file reports of module FileOperationManager: the update counts of a folder's files, and the file
    /// lists found by their properties in the database or the search index.
    /// </summary>
    [Collection("server")]
    public class FileOperationManagerTests
    {
        private readonly ServerFixture server;

        public FileOperationManagerTests(ServerFixture server)
        {
            this.server = server;
        }

        [Fact]
        public async Task FolderFilesAreCountedWithTheirUpdatesAndCreator()
        {
            string token = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);
            string stamp = Guid.NewGuid().ToString("N");
            int fileId = await UploadAsync(token, stamp + "-a.txt");
            await UploadAsync(token, stamp + "-b.txt");
            var body = new ByteArrayContent(Encoding.UTF8.GetBytes("second version"));
            body.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue("application/octet-stream");
            await server.Client.PostAsync($"/upload/tempfile?token={token}&fileId={fileId}", body);

            JsonElement report = await CallAsync(token, "GetAllRptFileOperationCount", ("pageNum", "1"), ("pageSize", "10"), ("sortField", "FileName"), ("sortDesc", "false"),
                ("searchString", stamp), ("folderId", "7"), ("startDate", ""), ("endDate", ""));
            JsonElement firstPage = await CallAsync(token, "GetAllRptFileOperationCount", ("pageNum", "1"), ("pageSize", "1"), ("sortField", "FileName"), ("sortDesc", "false"),
                ("searchString", stamp), ("folderId", "7"));
            JsonElement counts = await CallAsync(token, "GetFileOperationCount", ("fileName", stamp), ("folderId", "7"), ("pageSize", "1"), ("sortField", "VerCount"));
            JsonElement elsewhere = await CallAsync(token, "GetFileOperationCount", ("fileName", stamp), ("folderId", "3"));

            JsonElement first = report.GetProperty("fileOptCountList")[0];
            Assert.Equal(2, report.GetProperty("totalCount").GetInt32());
            Assert.Equal((2, 1), (firstPage.GetProperty("totalCount").GetInt32(), firstPage.GetProperty("fileOptCountList").GetArrayLength()));
            Assert.Equal("2", first.GetProperty("VerCount").GetString());
            Assert.Equal("1", first.GetProperty("UpdateCount").GetString());
            Assert.Equal("admin", first.GetProperty("LoginName").GetString());
            Assert.Equal(2, counts.GetProperty("totalCount").GetInt32());
            Assert.Equal(fileId, counts.GetProperty("data")[0].GetProperty("FileId").GetInt32());
            Assert.Equal(0, elsewhere.GetProperty("totalCount").GetInt32());
        }

        [Fact]
        public async Task FilesAreFoundByNameInTheDatabaseAndTheSearchIndex()
        {
            string token = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);
            string stamp = Guid.NewGuid().ToString("N");
            await UploadAsync(token, stamp + "-a.txt");
            await server.UploadAsync(token, 7, stamp + "-b.txt", new byte[1536]);

            JsonElement listed = await CallAsync(token, "GetAllFileList2", ("folderId", "7"), ("fileName", stamp), ("sortField", "fileName"), ("sortDesc", "false"));
            JsonElement searched = await CallAsync(token, "GetAllFileList", ("folderId", "7"), ("fileName", stamp));
            for (int i = 0; i < 20 && searched.GetProperty("totalCount").GetInt64() < 2; i++)
            {
                await Task.Delay(500);
                searched = await CallAsync(token, "GetAllFileList", ("folderId", "7"), ("fileName", stamp));
            }
            JsonElement pagedThrough = await CallAsync(token, "GetAllFileListII", ("folderId", "7"), ("fileName", stamp), ("pageSize", "1"));
            JsonElement none = await CallAsync(token, "GetAllFileList2", ("fileName", "no" + stamp));

            Assert.Equal(new[] { stamp + "-a.txt", stamp + "-b.txt" }, listed.GetProperty("fileList").EnumerateArray().Select(f => f.GetProperty("fileName").GetString().Split('\\').Last()));
            Assert.Equal(2, searched.GetProperty("fileList").GetArrayLength());
            Assert.Equal(2, pagedThrough.GetProperty("fileList").EnumerateArray().Select(f => f.GetProperty("fileId").GetInt32()).Distinct().Count());
            Assert.Equal("admin (admin)", pagedThrough.GetProperty("fileList")[0].GetProperty("fileCreateOperatorName").GetString());
            Assert.Equal("1.5 KB", pagedThrough.GetProperty("fileList").EnumerateArray().Single(f => f.GetProperty("fileName").GetString().EndsWith("-b.txt")).GetProperty("fileCurSize").GetString());
            Assert.Equal(1, (await CallAsync(token, "GetAllFileList2", ("pageNum", "x"))).GetProperty("result").GetInt32());
            Assert.Equal(1, (await CallAsync(token, "GetAllFileListII", ("pageSize", "0"))).GetProperty("result").GetInt32());
            Assert.Equal(0, none.GetProperty("totalCount").GetInt32());
            Assert.True(none.TryGetProperty("IsCountZeroMessage", out _));
        }

        [Fact]
        public async Task RenamedMovedAndCopiedFilesAreFoundInTheSearchIndexByTheirNewNamesAndFoldersButNotOnceTheFolderIsDeleted()
        {
            string token = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);
            string stamp = Guid.NewGuid().ToString("N");
            int fileId = await UploadAsync(token, stamp + "-a.txt");
            int target = (await server.WebCoreAsync("WebClient", "CreateFolder", token, ("parentFolderId", "1"), ("name", "Moved " + stamp))).GetProperty("folder").GetProperty("id").GetInt32();
            int other = (await server.WebCoreAsync("WebClient", "CreateFolder", token, ("parentFolderId", "1"), ("name", "Copied " + stamp))).GetProperty("folder").GetProperty("id").GetInt32();

            await server.WebCoreAsync("WebClient", "RenameFile", token, ("fileId", fileId.ToString()), ("newName", stamp + "-renamed.txt"));
            await server.WebCoreAsync("WebClient", "MoveFolderFiles", token, ("files", fileId.ToString()), ("destFolderId", target.ToString()));
            await server.WebCoreAsync("WebClient", "CopyFolderFiles", token, ("files", fileId.ToString()), ("destFolderId", other.ToString()));

            JsonElement moved = Assert.Single((await CallAsync(token, "GetAllFileList", ("folderId", target.ToString()), ("fileName", stamp))).GetProperty("fileList").EnumerateArray());
            JsonElement copied = Assert.Single((await CallAsync(token, "GetAllFileList", ("folderId", other.ToString()), ("fileName", stamp))).GetProperty("fileList").EnumerateArray());
            Assert.Equal((fileId, stamp + "-renamed.txt"), (moved.GetProperty("fileId").GetInt32(), moved.GetProperty("fileName").GetString().Split('\\').Last()));
            Assert.NotEqual(fileId, copied.GetProperty("fileId").GetInt32());
            Assert.EndsWith(stamp + "-renamed.txt", copied.GetProperty("fileName").GetString());

            await server.WebCoreAsync("WebClient", "DeleteFolderFiles", token, ("folders", target.ToString()));
            Assert.Empty((await CallAsync(token, "GetAllFileList", ("folderId", target.ToString()), ("fileName", stamp))).GetProperty("fileList").EnumerateArray());
        }

        private Task<JsonElement> CallAsync(string token, string fun, params (string Name, string Value)[] fields)
        {
            return server.WebCoreAsync("FileOperationManager", fun, token, fields);
        }

        private async Task<int> UploadAsync(string token, string name)
        {
            JsonElement upload = await server.UploadAsync(token, 7, name, Encoding.UTF8.GetBytes("first"));
            return upload.GetProperty("files")[0].GetProperty("fileId").GetInt32();
        }
    }
}
