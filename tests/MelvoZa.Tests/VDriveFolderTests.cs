using System;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using Xunit;

namespace MelvoZa.Tests
{
    /// <summary>
    /// The virtual-drive client's folder handlers (FolderManager through SdkService/InvokeApi): a folder is created
    /// (a name its parent has answers 806 with that folder), a hidden one keeps one major version, the sizes and counts
    /// of a folder and of the recycle bin, a folder's name path; a folder that isn't there answers 1.
    /// </summary>
    [Collection("server")]
    public class VDriveFolderTests
    {
        private readonly ServerFixture server;

        public VDriveFolderTests(ServerFixture server)
        {
            this.server = server;
        }

        [Fact]
        public async Task FolderIsCreatedCountedAndNamedAndADuplicateAnswersTheFolderOfItsName()
        {
            string token = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);
            string name = "VDrive " + Guid.NewGuid().ToString("N");
            JsonElement created = await InvokeAsync(token, "CreateFolder", ("Name", name), ("ParentFolderId", "1"), ("FileMaxSize", "1000"), ("AlertSize", "500"));
            Assert.Equal(0, created.GetProperty("ResultCode").GetInt32());
            Assert.Equal(1000, created.GetProperty("FolderMaxFileSize").GetInt64());
            Assert.Equal(500, created.GetProperty("FolderAlertSize").GetInt64());
            int folderId = created.GetProperty("FolderId").GetInt32();

            JsonElement again = await InvokeAsync(token, "CreateFolder", ("Name", name.ToUpperInvariant()), ("ParentFolderId", "1"));
            Assert.Equal(806, again.GetProperty("ResultCode").GetInt32());
            Assert.Equal(folderId, again.GetProperty("FolderId").GetInt32());

            JsonElement hidden = await InvokeAsync(token, "CreateHideFolder", ("Name", "hidden"), ("ParentFolderId", folderId.ToString()), ("overlayStrategy", "2"));
            Assert.Equal(0, hidden.GetProperty("ResultCode").GetInt32());
            Assert.Equal("1,2", await server.ExecuteScalarAsync($"select concat(MainVersionCount, ',', OverlayStrategy) from DmsVersionStrategy where FolderId = {hidden.GetProperty("FolderId").GetInt32()}"));

            JsonElement counts = await InvokeAsync(token, "GetFolderSizeChildCount", ("FolderId", folderId.ToString()));
            Assert.Equal(0, counts.GetProperty("ResultCode").GetInt32());
            Assert.Equal(1, counts.GetProperty("ChildFolderCurr").GetInt32());
            Assert.Equal("Company\\" + name, await InvokeRawAsync(token, "GetFolderPathById", ("FolderId", folderId.ToString())));

            Assert.Equal(1, (await InvokeAsync(token, "GetFolderSizeChildCount", ("FolderId", "999999"))).GetProperty("ResultCode").GetInt32());
        }

        [Fact]
        public async Task RecycleBinCountsTheDeletedFoldersWithWhatTheyHold()
        {
            string token = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);
            JsonElement before = await InvokeAsync(token, "GetFolderSizeChildCount", ("FolderId", "0"));
            int folderId = (await InvokeAsync(token, "CreateFolder", ("Name", "Bin " + Guid.NewGuid().ToString("N")), ("ParentFolderId", "1"))).GetProperty("FolderId").GetInt32();
            await InvokeAsync(token, "CreateFolder", ("Name", "inside"), ("ParentFolderId", folderId.ToString()));
            await server.UploadAsync(token, folderId, "bin.txt", new byte[] { 1, 2, 3 });
            Assert.Equal(0, (await server.WebCoreAsync("WebClient", "DeleteFolderFiles", token, ("folders", folderId.ToString()))).GetProperty("result").GetInt32());

            JsonElement after = await InvokeAsync(token, "GetFolderSizeChildCount", ("FolderId", "0"));
            Assert.Equal(before.GetProperty("ChildFolderCurr").GetInt32() + 1, after.GetProperty("ChildFolderCurr").GetInt32());
            Assert.Equal(before.GetProperty("ChildFolders").GetInt32() + 2, after.GetProperty("ChildFolders").GetInt32());
            Assert.Equal(before.GetProperty("ChildFiles").GetInt32() + 1, after.GetProperty("ChildFiles").GetInt32());
            Assert.Equal(before.GetProperty("FolderSize").GetInt64() + 3, after.GetProperty("FolderSize").GetInt64());
        }

        private async Task<JsonElement> InvokeAsync(string token, string method, params (string Name, string Value)[] fields)
        {
            var sizes = new[] { ("FolderMaxSize", "0"), ("FileMaxSize", "0"), ("AlertSize", "0") };
            return JsonDocument.Parse(await InvokeRawAsync(token, method, sizes, fields)).RootElement;
        }

        private Task<string> InvokeRawAsync(string token, string method, params (string Name, string Value)[] fields)
        {
            return InvokeRawAsync(token, method, new (string, string)[0], fields);
        }

        /// <summary>
        /// The handler's "Result" (its reply, serialized) from InvokeApi.
        /// </summary>
        private async Task<string> InvokeRawAsync(string token, string method, (string Name, string Value)[] defaults, (string Name, string Value)[] fields)
        {
            return (await server.VDriveAsync("FolderManager", method, token, defaults.Concat(fields).ToArray())).GetProperty("Result").GetString();
        }
    }
}
