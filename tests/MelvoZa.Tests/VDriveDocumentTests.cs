using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using Xunit;

namespace MelvoZa.Tests
{
    /// <summary>
    /// The virtual-drive client's file and document handlers (VDriveControls FileManager and DocumentManager),
    /// called through the SDK service dispatcher.
    /// </summary>
    [Collection("server")]
    public class VDriveDocumentTests
    {
        private readonly ServerFixture server;

        public VDriveDocumentTests(ServerFixture server)
        {
            this.server = server;
        }

        [Fact]
        public async Task FileInfoAndRenameAnswerTheFileAndABadIdIsNotFound()
        {
            string admin = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);
            int folderId = await CreateFolderAsync(admin);
            int fileId = await UploadAsync(admin, folderId, "first.txt");
            await UploadAsync(admin, folderId, "second.txt");

            JsonElement renamed = await InvokeAsync("DocumentManager", "Rename", admin, ("objType", "2"), ("objId", fileId.ToString()), ("newName", "renamed.txt"), ("newRemark", ""));
            JsonElement duplicate = await InvokeAsync("DocumentManager", "Rename", admin, ("objType", "2"), ("objId", fileId.ToString()), ("newName", "second.txt"), ("newRemark", ""));
            JsonElement file = await InvokeAsync("FileManager", "GetFileById", admin, ("fileId", fileId.ToString()));
            JsonElement missing = await InvokeAsync("FileManager", "GetFileById", admin, ("fileId", "999999"));

            Assert.Equal(0, renamed.GetProperty("ResultCode").GetInt32());
            Assert.Equal(610, duplicate.GetProperty("ResultCode").GetInt32());
            Assert.Equal(0, file.GetProperty("ResultCode").GetInt32());
            Assert.Equal("renamed.txt", file.GetProperty("FileName").GetString());
            Assert.Equal(folderId, file.GetProperty("ParentFolderId").GetInt32());
            Assert.Equal(601, missing.GetProperty("ResultCode").GetInt32());
        }

        [Fact]
        public async Task FolderDocumentListHoldsItsFoldersAndFiles()
        {
            string admin = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);
            int folderId = await CreateFolderAsync(admin);
            await server.WebCoreAsync("WebClient", "CreateFolder", admin, ("parentFolderId", folderId.ToString()), ("name", "inner"));
            await UploadAsync(admin, folderId, "a.txt");
            await UploadAsync(admin, folderId, "b.txt");

            JsonElement list = await InvokeAsync("DocumentManager", "GetDocumentListWithOutFormFolderPager", admin, ("folderId", folderId.ToString()), ("pageIndex", "1"), ("pageSize", "30"), ("isDesc", "false"));

            Assert.Equal(0, list.GetProperty("ResultCode").GetInt32());
            Assert.Equal(3, list.GetProperty("Total").GetInt32());
            List<JsonElement> documents = list.GetProperty("DocumentList").EnumerateArray().ToList();
            Assert.Equal(new[] { "inner" }, documents.Where(d => d.GetProperty("DocType").GetInt32() == 1).Select(d => d.GetProperty("Name").GetString()));
            Assert.Equal(new[] { "a.txt", "b.txt" }, documents.Where(d => d.GetProperty("DocType").GetInt32() == 2).Select(d => d.GetProperty("Name").GetString()).OrderBy(n => n));
        }

        [Fact]
        public async Task CheckedOutFileAnswersLockedToRenameMoveAndDelete()
        {
            string admin = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);
            int folderId = await CreateFolderAsync(admin);
            int targetId = await CreateFolderAsync(admin);
            int fileId = await UploadAsync(admin, folderId, "locked.txt");
            string id = fileId.ToString();

            await InvokeAsync("FileManager", "CheckOutFileVersion", admin, ("fileId", id));
            JsonElement renamed = await InvokeAsync("DocumentManager", "Rename", admin, ("objType", "2"), ("objId", id), ("newName", "other.txt"), ("newRemark", ""));
            JsonElement moved = await InvokeAsync("DocumentManager", "MoveFileAndFolder", admin, ("targetFolderId", targetId.ToString()), ("FileIds", id));
            JsonElement deleted = await InvokeAsync("DocumentManager", "DropFolderAndFiles", admin, ("FileIds", id));
            await InvokeAsync("FileManager", "CheckInFile", admin, ("fileId", id));
            JsonElement movedAfter = await InvokeAsync("DocumentManager", "MoveFileAndFolder", admin, ("targetFolderId", targetId.ToString()), ("FileIds", id));

            Assert.Equal(723, renamed.GetProperty("ResultCode").GetInt32());
            Assert.Equal(724, moved.GetProperty("Result").GetInt32());
            Assert.Equal(725, deleted.GetProperty("Result").GetInt32());
            Assert.Equal(0, movedAfter.GetProperty("Result").GetInt32());
        }

        private async Task<int> CreateFolderAsync(string token)
        {
            JsonElement folder = await server.WebCoreAsync("WebClient", "CreateFolder", token, ("parentFolderId", "1"), ("name", "VDrive " + Guid.NewGuid().ToString("N")));
            return folder.GetProperty("folder").GetProperty("id").GetInt32();
        }

        private async Task<int> UploadAsync(string token, int folderId, string fileName)
        {
            JsonElement upload = await server.UploadAsync(token, folderId, fileName, Encoding.UTF8.GetBytes(fileName));
            return upload.GetProperty("files")[0].GetProperty("fileId").GetInt32();
        }

        /// <summary>
        /// Calls a virtual-drive handler through SdkService/InvokeApi; answers the JSON it puts under "Result" (its whole
        /// answer when it puts none there).
        /// </summary>
        private async Task<JsonElement> InvokeAsync(string className, string methodName, string token, params (string Name, string Value)[] fields)
        {
            JsonElement root = await server.VDriveAsync(className, methodName, token, fields);
            return root.TryGetProperty("Result", out JsonElement result) && result.ValueKind == JsonValueKind.String ? JsonDocument.Parse(result.GetString()).RootElement : root;
        }
    }
}
