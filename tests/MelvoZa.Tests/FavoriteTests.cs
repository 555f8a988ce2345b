using System;
using System.Linq;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using Xunit;

namespace MelvoZa.Tests
{
    /// <summary>
    /// The user's favorites through the WebClient handlers.
    /// </summary>
    [Collection("server")]
    public class FavoriteTests
    {
        private readonly ServerFixture server;

        public FavoriteTests(ServerFixture server)
        {
            this.server = server;
        }

        [Fact]
        public async Task TwoFavoritesAreListedAndOneIsRemoved()
        {
            string token = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);
            string fileName = "fav" + Guid.NewGuid().ToString("N") + ".txt";
            string fileId = (await server.UploadAsync(token, 1, fileName, Encoding.UTF8.GetBytes("x"))).GetProperty("files")[0].GetProperty("fileId").GetInt32().ToString();

            Assert.Equal(0, (await AddAsync(token, "2", fileId, fileName)).GetProperty("result").GetInt32());
            Assert.Equal(0, (await AddAsync(token, "1", "1", "Public")).GetProperty("result").GetInt32());
            Assert.Equal(new[] { "Public", fileName }, await NamesAsync(token, fileName));

            JsonElement removed = await server.WebCoreAsync("WebClient", "DeleteFavoriteByIdType", token, ("id", fileId), ("type", "2"));
            Assert.Equal(0, removed.GetProperty("result").GetInt32());
            Assert.Equal(new[] { "Public" }, await NamesAsync(token, fileName));
            await server.WebCoreAsync("WebClient", "DeleteFavoriteByIdType", token, ("id", "1"), ("type", "1"));
        }

        [Fact]
        public async Task AFavoriteTwiceIsRefusedAndAnUnknownOneIsNotDeleted()
        {
            string token = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);
            string name = "Twice " + Guid.NewGuid().ToString("N");

            Assert.Equal(0, (await AddAsync(token, "1", "2", name)).GetProperty("result").GetInt32());
            Assert.Equal("exist", (await AddAsync(token, "1", "2", name)).GetProperty("result").GetString());
            Assert.Equal(2, (await server.WebCoreAsync("WebClient", "DeleteFavoriteByUserId", token, ("id", "999999"))).GetProperty("result").GetInt32());
            Assert.Equal(0, (await server.WebCoreAsync("WebClient", "AddFavoriteClassify", token, ("favName", name))).GetProperty("result").GetInt32());
            Assert.Equal("exist", (await server.WebCoreAsync("WebClient", "AddFavoriteClassify", token, ("favName", name))).GetProperty("result").GetString());
            await server.WebCoreAsync("WebClient", "DeleteFavoriteByIdType", token, ("id", "2"), ("type", "1"));
        }

        [Fact]
        public async Task FavoritesAreSortedByNameInTheDirectionAsked()
        {
            string token = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);
            string stamp = Guid.NewGuid().ToString("N");
            string[] folders = new string[2];
            for (int i = 0; i < 2; i++)
            {
                folders[i] = (await server.WebCoreAsync("WebClient", "CreateFolder", token, ("parentFolderId", "1"), ("name", "Sorted " + stamp + i))).GetProperty("folder").GetProperty("id").GetInt32().ToString();
                await AddAsync(token, "1", folders[i], (i == 0 ? "A" : "B") + stamp);
            }
            async Task<string[]> sorted(string desc) => (await server.WebCoreAsync("WebClient", "GetTopFavorites", token, ("sortField", "basic:name"), ("sortDesc", desc), ("pageSize", "100")))
                .GetProperty("mapNodes").EnumerateArray().Select(n => n.GetProperty("fvName").GetString()).Where(n => n.EndsWith(stamp)).ToArray();

            Assert.Equal(new[] { "B" + stamp, "A" + stamp }, await sorted("true"));
            Assert.Equal(new[] { "A" + stamp, "B" + stamp }, await sorted("false"));
            foreach (string folder in folders)
            {
                await server.WebCoreAsync("WebClient", "DeleteFavoriteByIdType", token, ("id", folder), ("type", "1"));
            }
        }

        private Task<JsonElement> AddAsync(string token, string type, string fvData, string favName)
        {
            return server.WebCoreAsync("WebClient", "AddFavorite", token, ("type", type), ("fvData", fvData), ("favName", favName));
        }

        private async Task<string[]> NamesAsync(string token, params string[] among)
        {
            JsonElement list = await server.WebCoreAsync("WebClient", "GetTopFavorites", token, ("sortField", "basic:name"), ("sortDesc", "true"), ("pageSize", "100"));
            return list.GetProperty("mapNodes").EnumerateArray().Select(n => n.GetProperty("fvName").GetString())
                .Where(n => n == "Public" || among.Contains(n)).ToArray();
        }
    }
}
