using System;
using System.Linq;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using Xunit;

namespace MelvoZa.Tests
{
    /// <summary>
    /// The organisation administrator's search of the files a user made, by name, paged, and the undoing of an
    /// upload that has ended, which is refused.
    /// </summary>
    [Collection("server")]
    public class UserFileSearchTests
    {
        private readonly ServerFixture server;

        public UserFileSearchTests(ServerFixture server)
        {
            this.server = server;
        }

        [Fact]
        public async Task FilesAUserMadeAreFoundByNameAndAFinishedUploadIsNotUndone()
        {
            string admin = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);
            string user = await server.SignInNewUserAsync();
            int userId = Convert.ToInt32(await server.ExecuteScalarAsync($"SELECT UserIdentityId FROM SignedInUserModel WHERE Token = '{user}'"));
            string name = "found" + Guid.NewGuid().ToString("N").Substring(0, 8);
            foreach (string fileName in new[] { name + "-a.txt", name + "-b.txt", "other.txt" })
            {
                await server.UploadAsync(user, 1, fileName, Encoding.UTF8.GetBytes(fileName));
            }

            JsonElement page = await server.WebCoreAsync("OrgnizationManager", "GetFileBySerach", admin, ("userId", userId.ToString()), ("filename", name),
                ("pageNum", "1"), ("pageSize", "1"), ("sortType", "fileName"), ("sortDesc", "true"));
            Assert.Equal(2, page.GetProperty("totalCount").GetInt32());
            JsonElement found = page.GetProperty("data").EnumerateArray().Single();
            Assert.Equal(name + "-b.txt", found.GetProperty("fileName").GetString());

            JsonElement undo = await server.WebCoreAsync("OrgnizationManager", "FileCalcelByFileId", admin, ("strFileIds", found.GetProperty("id").GetInt32().ToString()));
            Assert.NotEqual(0, undo.GetProperty("result").GetInt32());
            JsonElement again = await server.WebCoreAsync("OrgnizationManager", "GetFileBySerach", admin, ("userId", userId.ToString()), ("filename", name), ("sortDesc", "false"));
            Assert.Equal(2, again.GetProperty("totalCount").GetInt32());
        }
    }
}
