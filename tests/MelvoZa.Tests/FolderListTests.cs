using System;
using System.Linq;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using Xunit;

namespace MelvoZa.Tests
{
    /// <summary>
    /// The folder tree and the folder lists page by page (WebClient.FolderLists and WebClient_Ajax): the tree's children and
    /// a folder's files, the lists of given folders and files, folders found by name, the personal tree, the
    /// permission templates folders and files take, and the files of a publication.
    /// </summary>
    [Collection("server")]
    public class FolderListTests
    {
        private readonly ServerFixture server;

        public FolderListTests(ServerFixture server)
        {
            this.server = server;
        }

        [Fact]
        public async Task TheTreeListsAFoldersChildrenAndItsFilesComePageByPage()
        {
            string token = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);
            (int folder, int[] files) = await FolderWithFilesAsync(token, "Paged");
            int child = await CreateFolderAsync(token, folder, "child");

            JsonElement tree = await WebClientAsync(token, "LoadChildren", ("fId", folder.ToString()), ("loadType", "7"), ("folderType", "1"), ("pageNum", "1"), ("pageSize", "2"), ("sortDesc", "false"));
            Assert.Equal(folder, tree.GetProperty("thisFolder").GetProperty("id").GetInt32());
            Assert.Equal(child, Assert.Single(tree.GetProperty("folders").EnumerateArray()).GetProperty("id").GetInt32());
            Assert.Equal(files.Take(2), tree.GetProperty("files").EnumerateArray().Select(f => f.GetProperty("id").GetInt32()));
            Assert.Equal((2, 3), (tree.GetProperty("pageCount").GetInt32(), tree.GetProperty("totalCount").GetInt32()));

            JsonElement page = await WebClientAsync(token, "GetPagedChildFileList", ("fId", folder.ToString()), ("pageNum", "2"), ("pageSize", "2"));
            Assert.Equal(files.Skip(2), page.GetProperty("files").EnumerateArray().Select(f => f.GetProperty("id").GetInt32()));
            Assert.Equal(1, (await WebClientAsync(token, "LoadPagedChildren", ("fId", "99999999"), ("loadType", "4"), ("pageNum", "1"), ("sortDesc", "false"))).GetProperty("result").GetInt32());
        }

        [Fact]
        public async Task AUserWithoutReadPermissionSeesNeitherTheFolderNorItsFiles()
        {
            string admin = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);
            (int folder, _) = await FolderWithFilesAsync(admin, "Closed");
            string other = await server.SignInNewUserAsync();

            JsonElement tree = await WebClientAsync(other, "LoadChildren", ("fId", folder.ToString()), ("loadType", "1"), ("noCalcPerm", "false"));
            Assert.Equal("", tree.GetProperty("thisFolder").GetProperty("path").GetString());
            JsonElement files = await WebClientAsync(other, "GetPagedChildFileList", ("fId", folder.ToString()), ("pageNum", "1"), ("pageSize", "10"));
            Assert.Equal(0, files.GetProperty("totalCount").GetInt32());
            Assert.Empty((await WebClientAsync(other, "GetFolderListByName", ("fNm", "Closed"))).GetProperty("folders").EnumerateArray());
        }

        [Fact]
        public async Task TheTreeAndTheFileListAFoldersPermissionsWithTheUsersAccount()
        {
            string admin = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);
            (int folder, int[] files) = await FolderWithFilesAsync(admin, "Shared");
            string other = await server.SignInNewUserAsync();
            int userId = Convert.ToInt32(await server.ExecuteScalarAsync($"SELECT UserIdentityId FROM SignedInUserModel WHERE Token = '{other}'"));
            await WebClientAsync(admin, "SetPermission", ("folderId", folder.ToString()), ("permTemplate", "0"), ("permission", $"1,{userId},1,{1 | 8 | 32},0,0,,,,0,0,0\n"));

            JsonElement tree = await WebClientAsync(admin, "LoadChildren", ("fId", folder.ToString()), ("loadType", "8"));
            JsonElement entry = Assert.Single(tree.GetProperty("permissions").EnumerateArray());
            Assert.Equal((userId, 41), (entry.GetProperty("memberId").GetInt32(), entry.GetProperty("perm").GetInt32()));
            Assert.EndsWith(")", entry.GetProperty("memberName").GetString());
            JsonElement ofFile = await WebClientAsync(admin, "LoadFilePermission", ("fId", files[0].ToString()), ("loadType", "4"));
            Assert.Contains(ofFile.GetProperty("hiddenPermissions").EnumerateArray().Concat(ofFile.GetProperty("filepermissions").EnumerateArray()), e => e.GetProperty("memberId").GetInt32() == userId);
        }

        [Fact]
        public async Task TheListOfGivenFoldersAndFilesFillsItsPageWithFoldersFirst()
        {
            string token = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);
            (int folder, int[] files) = await FolderWithFilesAsync(token, "Given");

            JsonElement list = await WebClientAsync(token, "GetFolderAndFilesMobile", ("FolderIds", folder.ToString()), ("FileIds", string.Join(",", files)), ("DocViewId", "0"),
                ("PageNum", "1"), ("PageSize", "2"), ("SortBy", "name"), ("SortDesc", "false"));
            JsonElement documents = list.GetProperty("data").GetProperty("DocumentList");
            Assert.Equal(folder, Assert.Single(documents.GetProperty("FoldersInfo").EnumerateArray()).GetProperty("FolderId").GetInt32());
            Assert.Equal(files[0], documents.GetProperty("FilesInfo")[0].GetProperty("FileId").GetInt32());
            Assert.Equal(4, documents.GetProperty("Settings").GetProperty("TotalCount").GetInt32());

            JsonElement second = (await WebClientAsync(token, "GetFolderAndFilesMobile", ("FolderIds", folder.ToString()), ("FileIds", string.Join(",", files)), ("DocViewId", "0"),
                ("PageNum", "2"), ("PageSize", "2"), ("SortBy", "name"), ("SortDesc", "false"))).GetProperty("data").GetProperty("DocumentList");
            Assert.Equal(files.Skip(1), second.GetProperty("FilesInfo").EnumerateArray().Select(f => f.GetProperty("FileId").GetInt32()));
        }

        [Fact]
        public async Task FoldersAreFoundByANameTheyHold()
        {
            string token = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);
            string name = "Findable " + Guid.NewGuid().ToString("N");
            int folder = await CreateFolderAsync(token, 1, name);

            JsonElement found = await WebClientAsync(token, "GetFolderListByName", ("fNm", name.Substring(3)));
            Assert.Equal(folder, Assert.Single(found.GetProperty("folders").EnumerateArray()).GetProperty("Id").GetInt32());
        }

        [Fact]
        public async Task ThePersonalTreeListsTheFoldersInTheUsersPersonalFolder()
        {
            string token = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);
            int personal = (await WebClientAsync(token, "LoadPersonChildren", ("fId", "2"), ("pageNum", "1"))).GetProperty("thisFolder").GetProperty("id").GetInt32();
            int folder = await CreateFolderAsync(token, personal, "Mine " + Guid.NewGuid().ToString("N"));

            JsonElement tree = await WebClientAsync(token, "LoadPersonChildren", ("fId", personal.ToString()), ("pageNum", "1"));
            Assert.Contains(tree.GetProperty("folders").EnumerateArray(), f => f.GetProperty("FolderId").GetInt32() == folder);
        }

        [Fact]
        public async Task AFolderAndAFileInItTakeTheTemplateOfTheFolderAboveThem()
        {
            string token = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);
            (int folder, int[] files) = await FolderWithFilesAsync(token, "Templated");
            var form = new System.Net.Http.FormUrlEncodedContent(new[] { ("module", "WebClient"), ("fun", "AddPermissionTemplate"), ("token", token), ("templateName", "Readers"), ("typeValue", "1") }
                .Select(v => new System.Collections.Generic.KeyValuePair<string, string>(v.Item1, v.Item2)));
            await server.Client.PostAsync("/WebCore?folderId=" + folder, form);
            int child = await CreateFolderAsync(token, folder, "below");

            JsonElement ofFolder = await WebClientAsync(token, "GetFolderTemplateById", ("folderId", child.ToString()));
            JsonElement ofFile = await WebClientAsync(token, "GetFileTemplateById", ("fileId", files[0].ToString()));
            Assert.True(ofFolder.GetProperty("templateId").GetInt32() > 0);
            Assert.Equal(ofFolder.GetProperty("templateId").GetInt32(), ofFile.GetProperty("templateId").GetInt32());
            Assert.Equal(1, (await WebClientAsync(token, "GetFolderTemplateById", ("folderId", "1"))).GetProperty("result").GetInt32());
        }

        [Fact]
        public async Task APublicationShowsItsFilesWithTheirCounts()
        {
            string token = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);
            (_, int[] files) = await FolderWithFilesAsync(token, "Published");
            string code = (await server.WebCoreAsync("PublishManager", "CreateFilePublish", token, ("fileIdList", files[0] + "," + files[1]), ("endTime", DateTime.Now.AddDays(1).ToString("yyyy-MM-dd")),
                ("outpublishName", "files"), ("outpublishPwd", ""), ("outpublishRemark", ""), ("outpublishAuthType", "1"), ("canDownload", "true"), ("canEdit", "false"),
                ("canpreviewTime", "true"), ("previewTimes", "3"), ("canSetDownloadTime", "false"))).GetProperty("code").GetString();

            JsonElement published = await server.WebCoreAsync("WebClient", "LoadPublishFile", "", ("code", code));
            JsonElement listed = published.GetProperty("docListInfo").GetProperty("FilesInfo");
            Assert.Equal(files.Take(2), listed.EnumerateArray().Select(f => f.GetProperty("id").GetInt32()));
            Assert.All(listed.EnumerateArray(), f => Assert.Equal((0, false), (f.GetProperty("nowDownloadCount").GetInt32(), f.GetProperty("isMorePreviewTimes").GetBoolean())));
            Assert.Equal("files", (await server.WebCoreAsync("WebClient", "GetFolderPublishByCode", "", ("code", code))).GetProperty("publishName").GetString());
            Assert.Equal(2, (await server.WebCoreAsync("WebClient", "LoadPublishFile", "")).GetProperty("result").GetInt32());
        }

        private async Task<(int Folder, int[] Files)> FolderWithFilesAsync(string token, string name)
        {
            int folder = await CreateFolderAsync(token, 1, name + " " + Guid.NewGuid().ToString("N"));
            int[] files = new int[3];
            for (int i = 0; i < files.Length; i++)
            {
                JsonElement uploaded = await server.UploadAsync(token, folder, (char)('a' + i) + ".txt", Encoding.UTF8.GetBytes("content " + i));
                files[i] = uploaded.GetProperty("files")[0].GetProperty("fileId").GetInt32();
            }
            return (folder, files);
        }

        private async Task<int> CreateFolderAsync(string token, int parentFolderId, string name)
        {
            return (await WebClientAsync(token, "CreateFolder", ("parentFolderId", parentFolderId.ToString()), ("name", name))).GetProperty("folder").GetProperty("id").GetInt32();
        }

        private Task<JsonElement> WebClientAsync(string token, string fun, params (string Name, string Value)[] fields)
        {
            return server.WebCoreAsync("WebClient", fun, token, fields);
        }
    }
}
