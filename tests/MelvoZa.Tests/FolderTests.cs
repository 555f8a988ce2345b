using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text.Json;
using System.Threading.Tasks;
using Xunit;

namespace MelvoZa.Tests
{
    /// <summary>
    /// A folder's children, paged; creating, renaming, moving, copying and deleting folders, with the names
    /// and targets the code refuses; the same operations on files.
    /// </summary>
    [Collection("server")]
    public class FolderTests
    {
        private readonly ServerFixture server;

        public FolderTests(ServerFixture server)
        {
            this.server = server;
        }

        [Fact]
        public async Task TreeUnderTheCompanyFolderListsANewFolderPageByPage()
        {
            string token = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);
            int first = await CreateFolderAsync(token, 1, "D1 first " + Guid.NewGuid().ToString("N"));
            int second = await CreateFolderAsync(token, 1, "D1 second " + Guid.NewGuid().ToString("N"));

            HttpResponseMessage tree = await server.Client.PostAsync("/WebCore/LoadChildren", Form(("token", token), ("fId", "1"), ("loadType", "3"), ("folderType", "2")));
            JsonElement treeResult = JsonDocument.Parse(await tree.Content.ReadAsStringAsync()).RootElement;
            Assert.Equal(0, treeResult.GetProperty("result").GetInt32());
            Assert.Contains(treeResult.GetProperty("folders").EnumerateArray(), f => f.GetProperty("Id").GetInt32() == first);

            var ids = new List<int>();
            for (int page = 1; page <= 2; page++)
            {
                JsonElement list = await ChildrenAsync(token, 1, $"<GetListArgs><PageNum>{page}</PageNum><PageSize>1</PageSize><SortInfoName>basic:id</SortInfoName><SortDesc>true</SortDesc></GetListArgs>");
                JsonElement folders = list.GetProperty("docListInfo").GetProperty("FoldersInfo");
                Assert.Equal(1, folders.GetArrayLength());
                ids.Add(folders[0].GetProperty("id").GetInt32());
            }
            Assert.Equal(new[] { second, first }, ids);
        }

        [Fact]
        public async Task FolderReportListsTheSubfoldersPageByPageAndCountsThem()
        {
            string token = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);
            int parent = await CreateFolderAsync(token, 1, "Report " + Guid.NewGuid().ToString("N"));
            await CreateFolderAsync(token, parent, "b");
            int a = await CreateFolderAsync(token, parent, "a");
            await CreateFolderAsync(token, a, "deeper");

            HttpResponseMessage response = await server.Client.PostAsync("/WebCore", Form(("module", "FolderOperationManager"), ("fun", "SearchFolderList"), ("token", token),
                ("folderId", parent.ToString()), ("folderExpandSeries", "1"), ("sortField", "FolderName"), ("sortDesc", "false"), ("pageNum", "2"), ("pageSize", "1")));
            JsonElement report = JsonDocument.Parse(await response.Content.ReadAsStringAsync()).RootElement;

            Assert.Equal(2, report.GetProperty("totalCount").GetInt32());
            Assert.Equal("b", report.GetProperty("folderOptCountList")[0].GetProperty("folderName").GetString());
            Assert.Equal(2, (await ChildrenAsync(token, parent, "")).GetProperty("thisFolder").GetProperty("childFolderCount").GetInt32());
        }

        [Fact]
        public async Task FoldersAreCreatedRenamedMovedCopiedAndDeleted()
        {
            string token = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);
            string suffix = Guid.NewGuid().ToString("N");
            int outer = await CreateFolderAsync(token, 1, "Outer " + suffix);
            int inner = await CreateFolderAsync(token, 1, "Inner " + suffix);

            Assert.Equal(0, await ResultAsync(token, "RenameFolder", ("folderId", inner.ToString()), ("newName", "Renamed " + suffix)));
            Assert.Equal(0, await ResultAsync(token, "MoveFolderFiles", ("folders", inner.ToString()), ("destFolderId", outer.ToString())));
            Assert.Equal(0, await ResultAsync(token, "CopyFolderFiles", ("folders", inner.ToString()), ("destFolderId", "1")));
            Assert.Equal(0, await ResultAsync(token, "DeleteFolderFiles", ("folders", inner.ToString())));

            Assert.Empty((await ChildrenAsync(token, outer, "")).GetProperty("docListInfo").GetProperty("FoldersInfo").EnumerateArray());
            Assert.Contains((await ChildrenAsync(token, 1, "")).GetProperty("docListInfo").GetProperty("FoldersInfo").EnumerateArray(),
                f => f.GetProperty("name").GetString() == "Renamed " + suffix);
            Assert.Equal(1, await ResultAsync(token, "GetFolderChildren", ("fid", inner.ToString())));
        }

        [Fact]
        public async Task RootFoldersAreMadeAndFoundByName()
        {
            string token = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);
            string name = "Library " + Guid.NewGuid().ToString("N");

            Assert.Equal(0, await ResultAsync(token, "CreateRootFolder", ("name", name), ("folderCode", "L1"), ("isIndex", "true")));
            Assert.Equal(806, await ResultAsync(token, "CreateRootFolder", ("name", name.ToLower())));
            JsonElement list = await WebClientAsync(token, "GetRootFolderList", ("folderName", name.Substring(8)), ("pageNum", "1"), ("pageSize", "5"), ("sortField", "FolderName"), ("sortDesc", "false"));
            Assert.Equal(1, list.GetProperty("totalCount").GetInt32());
            Assert.Equal("[index]|||L1", list.GetProperty("folderList")[0].GetProperty("Code").GetString());
        }

        [Fact]
        public async Task EmptyOrTakenNamesAndMovesIntoItselfAreRefused()
        {
            string token = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);
            string name = "Taken " + Guid.NewGuid().ToString("N");
            int parent = await CreateFolderAsync(token, 1, name);
            int child = await CreateFolderAsync(token, parent, "Child");

            Assert.Equal(2, await ResultAsync(token, "CreateFolder", ("parentFolderId", "1"), ("name", " ")));
            Assert.Equal(806, await ResultAsync(token, "CreateFolder", ("parentFolderId", "1"), ("name", name.ToUpper())));
            int other = await CreateFolderAsync(token, parent, "Other");
            Assert.Equal(806, await ResultAsync(token, "RenameFolder", ("folderId", other.ToString()), ("newName", "CHILD")));
            Assert.Equal(2009, await ResultAsync(token, "MoveFolderFiles", ("folders", parent.ToString()), ("destFolderId", child.ToString())));
            Assert.Equal(2009, await ResultAsync(token, "MoveFolderFiles", ("folders", parent.ToString()), ("destFolderId", "99999")));
            Assert.Equal(806, await ResultAsync(token, "CopyFolderFiles", ("folders", parent.ToString()), ("destFolderId", "1")));
            Assert.Equal(1, await ResultAsync(token, "DeleteFolderFiles", ("folders", "1")));
        }

        [Fact]
        public async Task FilesAreRenamedMovedCopiedAndDeleted()
        {
            string token = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);
            string suffix = Guid.NewGuid().ToString("N");
            int source = await CreateFolderAsync(token, 1, "Files " + suffix);
            int target = await CreateFolderAsync(token, 1, "Target " + suffix);
            int first = (await server.UploadAsync(token, source, "first.txt", new byte[] { 1, 2, 3 })).GetProperty("files")[0].GetProperty("fileId").GetInt32();
            int second = (await server.UploadAsync(token, source, "second.txt", new byte[] { 4 })).GetProperty("files")[0].GetProperty("fileId").GetInt32();

            Assert.Equal(610, await ResultAsync(token, "RenameFile", ("fileId", first.ToString()), ("newName", "SECOND.txt")));
            Assert.Equal(0, await ResultAsync(token, "RenameFile", ("fileId", first.ToString()), ("newName", "renamed.txt")));
            Assert.Equal(0, await ResultAsync(token, "MoveFolderFiles", ("files", first.ToString()), ("destFolderId", target.ToString())));
            Assert.Equal(0, await ResultAsync(token, "CopyFolderFiles", ("files", first.ToString()), ("destFolderId", source.ToString())));
            Assert.Equal(0, await ResultAsync(token, "DeleteFolderFiles", ("files", second.ToString())));

            Assert.Equal(new[] { "renamed.txt" }, await FileNamesAsync(token, target));
            Assert.Equal(new[] { "renamed.txt" }, await FileNamesAsync(token, source));
        }

        [Fact]
        public async Task QrCodesOfAFileAndAFolderAreWrittenInTheApplicationsFolder()
        {
            string token = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);
            int folder = await CreateFolderAsync(token, 1, "Codes " + Guid.NewGuid().ToString("N"));
            int child = await CreateFolderAsync(token, folder, "child");
            int file = (await server.UploadAsync(token, folder, "coded.txt", new byte[] { 5 })).GetProperty("files")[0].GetProperty("fileId").GetInt32();

            await WebClientAsync(token, "CreateCode_Simple", ("id", file.ToString()));
            await WebClientAsync(token, "CreateCode_Simplefolder", ("id", child.ToString()));

            Assert.Single(System.IO.Directory.GetFiles(System.IO.Path.Combine(server.ServerFolder, "static", "file", "1", folder.ToString()), file + ".jpg", System.IO.SearchOption.AllDirectories));
            Assert.Single(System.IO.Directory.GetFiles(System.IO.Path.Combine(server.ServerFolder, "static", "folder", "1", folder.ToString()), child + ".jpg", System.IO.SearchOption.AllDirectories));
        }

        [Fact]
        public async Task MovedFolderTakesItsSubfoldersAndFilesAlong()
        {
            string token = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);
            string suffix = Guid.NewGuid().ToString("N");
            int moved = await CreateFolderAsync(token, 1, "Moved " + suffix);
            int inside = await CreateFolderAsync(token, moved, "Inside");
            await server.UploadAsync(token, inside, "deep.pdf", new byte[] { 7 });
            int target = await CreateFolderAsync(token, 1, "Into " + suffix);

            Assert.Equal(0, await ResultAsync(token, "MoveFolderFiles", ("folders", moved.ToString()), ("destFolderId", target.ToString())));

            JsonElement children = await ChildrenAsync(token, inside, "");
            Assert.Equal($"1\\{target}\\{moved}\\{inside}", children.GetProperty("thisFolder").GetProperty("path").GetString());
            Assert.Equal($"1\\{target}\\{moved}\\{inside}", children.GetProperty("docListInfo").GetProperty("FilesInfo")[0].GetProperty("path").GetString());
            HttpResponseMessage found = await server.Client.PostAsync("/Api/FileRead/GetChildFileListPageByFolderIdAndFileName",
                Form(("token", token), ("folderId", target.ToString()), ("fileName", "DEEP"), ("recursive", "true"), ("pageSize", "10"), ("pageNum", "1")));
            Assert.Equal(1, JsonDocument.Parse(await found.Content.ReadAsStringAsync()).RootElement.GetProperty("Total").GetInt32());
        }

        [Fact]
        public async Task ApiPagesRenamesAndDeletesTheFilesOfAFolder()
        {
            string token = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);
            int folder = await CreateFolderAsync(token, 1, "Api " + Guid.NewGuid().ToString("N"));
            int first = (await server.UploadAsync(token, folder, "a.txt", new byte[] { 1 })).GetProperty("files")[0].GetProperty("fileId").GetInt32();
            await server.UploadAsync(token, folder, "b.txt", new byte[] { 2 });

            HttpResponseMessage page = await server.Client.PostAsync("/Api/FileRead/GetChildFileListPageByFolderId",
                Form(("token", token), ("folderId", folder.ToString()), ("pageSize", "1"), ("pageNum", "2"), ("sortField", "FileName"), ("sortDesc", "false")));
            JsonElement pageResult = JsonDocument.Parse(await page.Content.ReadAsStringAsync()).RootElement;
            Assert.Equal(2, pageResult.GetProperty("Total").GetInt32());
            Assert.Equal("b.txt", pageResult.GetProperty("Info")[0].GetProperty("FileName").GetString());
            foreach ((string excluded, int count) in new[] { (".pdf", 1), (".pdf,.txt", 0) })
            {
                HttpResponseMessage found = await server.Client.PostAsync("/Api/FileRead/GetChildFileListPageByFolderIdAndFileName",
                    Form(("token", token), ("folderId", folder.ToString()), ("fileName", "b"), ("recursive", "false"), ("pageSize", "10"), ("pageNum", "1"), ("whereInfo.NoneShowFileType", excluded)));
                Assert.Equal(count, JsonDocument.Parse(await found.Content.ReadAsStringAsync()).RootElement.GetProperty("Info").GetArrayLength());
            }

            Assert.Equal("0", await server.Client.GetStringAsync($"/Api/FileRead/ChanageFileName?token={token}&fileId={first}&newFileName=kept"));
            Assert.Equal("610", await server.Client.GetStringAsync($"/Api/FileRead/ChanageFileName?token={token}&fileId={first}&newFileName=b.txt"));
            Assert.Equal("0", await server.Client.GetStringAsync($"/Api/FileRead/DeleteFileList?token={token}&intoRecycleBin=true&fileIds={first}"));
            Assert.Equal(new[] { "b.txt" }, await FileNamesAsync(token, folder));
        }

        [Fact]
        public async Task CheckedOutFileIsNeitherMovedNorDeleted()
        {
            string token = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);
            int folder = await CreateFolderAsync(token, 1, "Locked " + Guid.NewGuid().ToString("N"));
            int file = (await server.UploadAsync(token, folder, "locked.txt", new byte[] { 1 })).GetProperty("files")[0].GetProperty("fileId").GetInt32();
            await server.ExecuteAsync($"update DmsFile set FileState = 16 where FileId = {file}");

            JsonElement move = await WebClientAsync(token, "MoveFolderFiles", ("files", file.ToString()), ("destFolderId", "1"));
            Assert.Equal(4, move.GetProperty("result").GetInt32());
            Assert.Equal(16, move.GetProperty("FileState").GetInt32());
            Assert.Equal(725, await ResultAsync(token, "DeleteFolderFiles", ("files", file.ToString())));
            Assert.Equal(new[] { "locked.txt" }, await FileNamesAsync(token, folder));
        }

        [Fact]
        public async Task RightSidePanelsAreAddedOrderedHiddenAndDeleted()
        {
            string token = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);
            string type = "t" + Guid.NewGuid().ToString("N").Substring(0, 8);
            foreach (string name in new[] { "first", "second" })
            {
                Assert.Equal(0, await ResultAsync(token, "SetRightSidePanel", ("type", type), ("TextEn", name), ("sort", "1"), ("command", "../" + name), ("classname", name), ("ContentType", "2")));
            }
            Assert.Equal(5403, await ResultAsync(token, "SetRightSidePanel", ("type", ""), ("TextEn", "none"), ("sort", "1"), ("ContentType", "1")));

            await WebClientAsync(token, "EditRightSidePanelSort", ("sort1", "1"), ("sort2", "2"), ("direct", "down"), ("navType", type));
            JsonElement panels = (await WebClientAsync(token, "GetTypeRightSidePanelList", ("type", type))).GetProperty("list");
            Assert.Equal(new[] { "second", "first" }, panels.EnumerateArray().Select(p => p.GetProperty("TextEn").GetString()).ToArray());

            string first = panels[1].GetProperty("Id").GetInt32().ToString();
            Assert.Equal(0, await ResultAsync(token, "RightSidePanelSetVisible", ("key", first), ("isVisible", "false")));
            Assert.False((await WebClientAsync(token, "GetAllRightSidePanelList", ("id", first))).GetProperty("list")[0].GetProperty("IsShow").GetBoolean());
            Assert.Equal(0, await ResultAsync(token, "DeleteRightSidePanel", ("key", first)));
            Assert.Equal(1, await ResultAsync(token, "DeleteRightSidePanel", ("key", first)));
        }

        private async Task<string[]> FileNamesAsync(string token, int folderId)
        {
            JsonElement list = await ChildrenAsync(token, folderId, "");
            return list.GetProperty("docListInfo").GetProperty("FilesInfo").EnumerateArray().Select(f => f.GetProperty("name").GetString()).ToArray();
        }

        private async Task<int> CreateFolderAsync(string token, int parentFolderId, string name)
        {
            JsonElement created = await WebClientAsync(token, "CreateFolder", ("parentFolderId", parentFolderId.ToString()), ("name", name));
            Assert.Equal(0, created.GetProperty("result").GetInt32());
            return created.GetProperty("folder").GetProperty("id").GetInt32();
        }

        private Task<JsonElement> ChildrenAsync(string token, int folderId, string argsXml)
        {
            return WebClientAsync(token, "GetFolderChildren", ("fid", folderId.ToString()), ("argsXml", argsXml));
        }

        private async Task<int> ResultAsync(string token, string fun, params (string, string)[] values)
        {
            return (await WebClientAsync(token, fun, values)).GetProperty("result").GetInt32();
        }

        private async Task<JsonElement> WebClientAsync(string token, string fun, params (string, string)[] values)
        {
            var form = Form(values.Concat(new[] { ("module", "WebClient"), ("fun", fun), ("token", token) }).ToArray());
            HttpResponseMessage response = await server.Client.PostAsync("/WebCore", form);
            return JsonDocument.Parse(await response.Content.ReadAsStringAsync()).RootElement;
        }

        private static FormUrlEncodedContent Form(params (string Key, string Value)[] values)
        {
            return new FormUrlEncodedContent(values.Select(v => new KeyValuePair<string, string>(v.Key, v.Value)));
        }
    }
}
