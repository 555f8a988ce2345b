using System;
using System.Linq;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using Xunit;

namespace MelvoZa.Tests
{
    /// <summary>
    /// The virtual-drive client's handlers, reached through SdkService/InvokeApi: its organisation calls (the
    /// signed-in user, the sign-in behind the licence, the wrong-password count, sign-out) and its favorites.
    /// </summary>
    [Collection("server")]
    public class VDriveTests
    {
        private readonly ServerFixture server;

        public VDriveTests(ServerFixture server)
        {
            this.server = server;
        }

        [Fact]
        public async Task TheClientReadsItsUserAndCountsAWrongPasswordWhileItsOwnSignInStaysUnlicensed()
        {
            string token = await server.SignInNewUserAsync();
            JsonElement current = await server.VDriveAsync("OrgnizationManager", "GetCurrentUserInfo", token);
            Assert.Equal(0, current.GetProperty("ResultCode").GetInt32());
            string account = JsonDocument.Parse(current.GetProperty("UserInfo").GetString()).RootElement.GetProperty("Account").GetString();

            JsonElement signIn = await server.VDriveAsync("OrgnizationManager", "LoginDomainByVDrive", null, ("UserName", account), ("Password", "Other@2026"));
            Assert.Equal(16, signIn.GetProperty("ResultCode").GetInt32());
            Assert.False(signIn.TryGetProperty("Token", out _));

            Assert.Equal("The account or password is wrong.", await server.SignInAsync(account, "not-the-password"));
            Assert.Equal(1, (await ResultAsync("GetUserWrongCountByLoginName", null, ("loginName", account))).GetProperty("Content").GetInt32());
            Assert.Equal(3, (await ResultAsync("GetUserWrongCountByLoginName", null, ("loginName", "nobody"))).GetProperty("ResultCode").GetInt32());

            Assert.Equal(0, (await ResultAsync("LinkTest", token, ("checkLogin", "true"))).GetProperty("Content").GetInt32());
            Assert.Equal(0, (await ResultAsync("Logout", token)).GetProperty("ResultCode").GetInt32());
            Assert.Equal(1, (await ResultAsync("LinkTest", token, ("checkLogin", "true"))).GetProperty("Content").GetInt32());
        }

        [Fact]
        public async Task TwoFavoritesAreAddedListedAndOneIsRemoved()
        {
            string token = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);
            string name = "VDrive favorite " + Guid.NewGuid().ToString("N");
            int folderId = (await server.WebCoreAsync("WebClient", "CreateFolder", token, ("parentFolderId", "1"), ("name", name))).GetProperty("folder").GetProperty("id").GetInt32();
            int fileId = (await server.UploadAsync(token, folderId, name + ".txt", Encoding.UTF8.GetBytes("x"))).GetProperty("files")[0].GetProperty("fileId").GetInt32();

            JsonElement added = await FavoriteAsync("AddFavoritesNew", token, ("FsTypes", "1,2"), ("FvIds", folderId + "," + fileId));
            Assert.Equal(new[] { 0, 0 }, added.EnumerateArray().Select(a => a.GetProperty("ResultCode").GetInt32()));
            Assert.Equal(-2, (await FavoriteAsync("AddFavoritesNew", token, ("FsTypes", "2"), ("FvIds", fileId.ToString())))[0].GetProperty("ResultCode").GetInt32());
            Assert.Equal(new[] { name, name + ".txt" }, await NamesAsync(token, name));

            Assert.Equal(0, (await FavoriteAsync("DeleteFavorite", token, ("fvIds", added[1].GetProperty("Content").GetInt32().ToString()))).GetProperty("ResultCode").GetInt32());
            Assert.Equal(new[] { name }, await NamesAsync(token, name));
            await FavoriteAsync("DeleteFavorite", token, ("fvIds", added[0].GetProperty("Content").GetInt32().ToString()));
        }

        private async Task<string[]> NamesAsync(string token, string prefix)
        {
            JsonElement list = await FavoriteAsync("GetFavoritesByParentIdIncludeDoc", token);
            Assert.Equal(0, list.GetProperty("ResultCode").GetInt32());
            return list.GetProperty("FavorNodeList").EnumerateArray()
                .Where(f => f.GetProperty("FvName").GetString().StartsWith(prefix))
                .Select(f => f.GetProperty("DocumentInfo").GetProperty("Name").GetString()).OrderBy(n => n).ToArray();
        }

        private async Task<JsonElement> FavoriteAsync(string method, string token, params (string Name, string Value)[] fields)
        {
            return JsonDocument.Parse((await server.VDriveAsync("FavoriteManager", method, token, fields)).GetProperty("Result").GetString()).RootElement;
        }

        private async Task<JsonElement> ResultAsync(string method, string token, params (string Name, string Value)[] fields)
        {
            return JsonDocument.Parse((await server.VDriveAsync("OrgnizationManager", method, token, fields)).GetProperty("Result").GetString()).RootElement;
        }

    }
}
