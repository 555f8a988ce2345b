using System;
using System.Linq;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using Xunit;

namespace MelvoZa.Tests
{
    /// <summary>
    /// The knowledge map: its nodes, the members' permissions on them, the documents a node names, and a
    /// favorite found by its id.
    /// </summary>
    [Collection("server")]
    public class KnowledgeMapTests
    {
        private readonly ServerFixture server;

        public KnowledgeMapTests(ServerFixture server)
        {
            this.server = server;
        }

        private Task<JsonElement> WebClientAsync(string token, string fun, params (string, string)[] fields)
        {
            return server.WebCoreAsync("WebClient", fun, token, fields);
        }

        private async Task<int> AddNodeAsync(string token, string name, int parentId)
        {
            JsonElement added = await WebClientAsync(token, "AddMapNode", ("mnName", name), ("mnData", "data"), ("mnParentId", parentId.ToString()), ("mnType", "1"));
            return added.GetProperty("mnId").GetInt32();
        }

        private async Task<string[]> ChildNamesAsync(string token, int parentId, int permission = 0)
        {
            JsonElement nodes = await WebClientAsync(token, "GetMapChildNodes", ("mnParentId", parentId.ToString()), ("mnPermission", permission.ToString()));
            return nodes.GetProperty("mapNodes").EnumerateArray().Select(n => n.GetProperty("MnName").GetString()).ToArray();
        }

        [Fact]
        public async Task NodeIsAddedRenamedAndDeletedWithTheNodesUnderIt()
        {
            string token = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);
            int top = await AddNodeAsync(token, "top" + Guid.NewGuid().ToString("N"), 0);
            int child = await AddNodeAsync(token, "child", top);
            await AddNodeAsync(token, "grandchild", child);

            await WebClientAsync(token, "ChangeMapNode", ("mnName", "renamed"), ("mnData", "data"), ("mnType", "1"), ("mnParentId", top.ToString()), ("mnId", child.ToString()));
            string[] renamed = await ChildNamesAsync(token, top);
            JsonElement deleted = await WebClientAsync(token, "DeleteMapNode", ("mnId", top.ToString()));

            Assert.Equal(new[] { "renamed" }, renamed);
            Assert.Equal(0, deleted.GetProperty("result").GetInt32());
            Assert.Empty(await ChildNamesAsync(token, child));
        }

        [Fact]
        public async Task NodeWithoutANameOrUnderNoNodeIsRefused()
        {
            string token = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);

            JsonElement noName = await WebClientAsync(token, "AddMapNode", ("mnName", " "), ("mnParentId", "0"), ("mnType", "1"));
            JsonElement noParent = await WebClientAsync(token, "AddMapNode", ("mnName", "orphan"), ("mnParentId", "999999"), ("mnType", "1"));

            Assert.Equal(2, noName.GetProperty("result").GetInt32());
            Assert.Equal(2, noParent.GetProperty("result").GetInt32());
        }

        [Fact]
        public async Task MemberIsSavedHandedOverAndDeleted()
        {
            string token = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);
            int node = await AddNodeAsync(token, "members" + Guid.NewGuid().ToString("N"), 0);
            int user = 700000 + new Random().Next(10000);

            await WebClientAsync(token, "SaveMapNodeMember", ("mnIds", $",{node}"), ("mnmIds", ",0"), ("mnmMemberIds", $",{user}"), ("mnmMemberTypes", ",1"), ("mnmPermissions", ",3"));
            await WebClientAsync(token, "AssignKMapNode", ("AssignedUID", user.ToString()), ("AssignUID", (user + 1).ToString()));
            JsonElement member = (await WebClientAsync(token, "GetMapNodeMemberByMnId", ("mnId", node.ToString()))).GetProperty("mapNodeMembers")[0];
            await WebClientAsync(token, "DeleteMapNodeMember", ("mnmIds", $",{member.GetProperty("MnmId").GetInt32()}"));
            JsonElement after = await WebClientAsync(token, "GetMapNodeMemberByMnId", ("mnId", node.ToString()));

            Assert.Equal(user + 1, member.GetProperty("MnmMemberId").GetInt32());
            Assert.Equal(3, member.GetProperty("MnmPermission").GetInt32());
            Assert.Equal(0, after.GetProperty("mapNodeMembers").GetArrayLength());
        }

        [Fact]
        public async Task NodeWhoseMembersLeaveTheUserOutIsNotListedForAPermission()
        {
            string token = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);
            int top = await AddNodeAsync(token, "perm" + Guid.NewGuid().ToString("N"), 0);
            await AddNodeAsync(token, "open", top);
            int closed = await AddNodeAsync(token, "closed", top);
            await WebClientAsync(token, "SaveMapNodeMember", ("mnIds", $",{closed}"), ("mnmIds", ",0"), ("mnmMemberIds", ",999999"), ("mnmMemberTypes", ",1"), ("mnmPermissions", ",1"));

            Assert.Equal(new[] { "open" }, await ChildNamesAsync(token, top, 1));
            Assert.Equal(new[] { "open", "closed" }, await ChildNamesAsync(token, top));
        }

        [Fact]
        public async Task NodesFilesAreListed()
        {
            string token = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);
            string name = $"mapped{Guid.NewGuid():N}.txt";
            int fileId = (await server.UploadAsync(token, 1, name, Encoding.UTF8.GetBytes("map"))).GetProperty("files")[0].GetProperty("fileId").GetInt32();

            JsonElement listed = await WebClientAsync(token, "GetMapFiles", ("mnId", "1"), ("docViewId", "0"), ("fileIds", $"{fileId},999999"));

            Assert.Equal(new[] { name }, listed.GetProperty("docListInfo").GetProperty("FilesInfo").EnumerateArray().Select(f => f.GetProperty("name").GetString()));
        }

        [Fact]
        public async Task FavoriteIsFoundByItsIdAndItsCategoryChecked()
        {
            string token = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);
            string name = "fav" + Guid.NewGuid().ToString("N");
            await WebClientAsync(token, "AddFavorite", ("type", "1"), ("fvData", "1"), ("favName", name));
            int fvId = Convert.ToInt32(await server.ExecuteScalarAsync($"select FvId from DmsFavorite where FvName = '{name}'"));

            JsonElement found = await WebClientAsync(token, "GetFavoriteByFvId", ("fvId", fvId.ToString()));
            JsonElement missing = await WebClientAsync(token, "GetFavoriteByFvId", ("fvId", "999999"));

            Assert.Equal(name, found.GetProperty("fvName").GetString());
            Assert.False(missing.TryGetProperty("fvName", out _));
            await WebClientAsync(token, "DeleteFavoriteByUserId", ("id", fvId.ToString()));
        }
    

        [Fact]
        public async Task FavoritesOfACategoryAreListedWithTheirPaths()
        {
            string token = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);
            string category = "cat" + Guid.NewGuid().ToString("N");
            await WebClientAsync(token, "AddFavoriteClassify", ("favName", category));
            int fsId = Convert.ToInt32(await server.ExecuteScalarAsync($"select FsId from DmsFavoriteClassify where FsName = '{category}'"));
            string name = $"kept{Guid.NewGuid():N}.txt";
            int fileId = (await server.UploadAsync(token, 1, name, Encoding.UTF8.GetBytes("kept"))).GetProperty("files")[0].GetProperty("fileId").GetInt32();
            await WebClientAsync(token, "AddFavorite", ("type", "2"), ("fvData", fileId.ToString()), ("favName", name), ("fsId", fsId.ToString()));

            JsonElement listed = await WebClientAsync(token, "GetFavoritesByParentId", ("mnParentId", fsId.ToString()), ("mnPermission", "0"), ("docViewId", "0"));

            JsonElement file = listed.GetProperty("docListInfo").GetProperty("FilesInfo").EnumerateArray().Single();
            Assert.Equal((name, "PublicRoot"), (file.GetProperty("name").GetString(), file.GetProperty("namePath").GetString()));
            Assert.Empty(listed.GetProperty("docListInfo").GetProperty("FoldersInfo").EnumerateArray());
        }
    }
}
