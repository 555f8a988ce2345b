using System;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using Xunit;

namespace MelvoZa.Tests
{
    /// <summary>
    /// The folders and files that a user is given a permission on, as the system settings list them.
    /// </summary>
    [Collection("server")]
    public class UserPermListTests
    {
        private readonly ServerFixture server;

        public UserPermListTests(ServerFixture server)
        {
            this.server = server;
        }

        [Fact]
        public async Task FoldersGrantedToAUserAreListedForThatUserOnly()
        {
            string token = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);
            JsonElement created = await server.WebCoreAsync("WebClient", "CreateFolder", token, ("parentFolderId", "1"), ("name", "Granted " + Guid.NewGuid().ToString("N")));
            int folderId = created.GetProperty("folder").GetProperty("id").GetInt32();
            await server.ExecuteAsync($"INSERT INTO DmsDocPermission (EntryType, EntryId, MemberType, MemberId, PermCateId, Permission) VALUES (1, {folderId}, 1, 90001, 0, 1)");

            JsonElement granted = await server.WebCoreAsync("SystemManager", "GetFolderListInUserPerm", token, ("userId", "90001"), ("pageNum", "1"), ("pageSize", "1000"));
            JsonElement other = await server.WebCoreAsync("SystemManager", "GetFolderListInUserPerm", token, ("userId", "90002"));

            Assert.Equal(0, granted.GetProperty("result").GetInt32());
            Assert.Contains(granted.GetProperty("folders").EnumerateArray(), f => f.GetProperty("folderId").GetInt32() == folderId);
            Assert.Equal(0, other.GetProperty("folders").GetArrayLength());
            Assert.Equal(0, other.GetProperty("pageCount").GetInt32());
        }
    }
}
