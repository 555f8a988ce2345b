using System;
using System.Linq;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using Xunit;

namespace MelvoZa.Tests
{
    /// <summary>
    /// The mobile handlers: the users' pictures as data addresses (MobileManager); the document lists, favorites,
    /// shares and search of the mobile app (DocMobileManager).
    /// </summary>
    [Collection("server")]
    public class MobileTests
    {
        private readonly ServerFixture server;

        public MobileTests(ServerFixture server)
        {
            this.server = server;
        }

        [Fact]
        public async Task IconListGivesEachUserPictureAndTheDefaultPictureForAUserWithout()
        {
            string token = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);
            string picture = Convert.ToBase64String(new byte[] { 137, 80, 78, 71, 1, 2, 3 });
            await server.WebCoreAsync("OrgnizationManager", "UploadUserIcon", token, ("Extension", ".png"), ("UserFaceData", picture), ("UserId", "2"));

            JsonElement icons = (await server.WebCoreAsync("MobileManager", "GetIconList", token, ("userIdList", "2,999999"))).GetProperty("iconList");
            Assert.Equal("data:image/png;base64," + picture, icons.GetProperty("2").GetString());
            Assert.StartsWith("data:image/gif;base64,R0lGOD", icons.GetProperty("999999").GetString());
        }

        [Fact]
        public async Task FolderListListsItsFilesAndABadFolderIdAnswersError()
        {
            string token = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);
            int folderId = await FolderWithFilesAsync(token, "a.txt", "b.txt");

            JsonElement list = await MobileAsync(token, "GetFolderSubItems", ("folderId", folderId.ToString()));
            Assert.Equal(2, list.GetProperty("totalCount").GetInt32());
            Assert.Equal(new[] { "a.txt", "b.txt" }, list.GetProperty("result").GetProperty("ItemsList").EnumerateArray().Select(i => i.GetProperty("Name").GetString()));

            JsonElement missing = await MobileAsync(token, "GetFolderSubItems", ("folderId", "999999"));
            Assert.Equal(1, missing.GetProperty("errorCode").GetInt32());
            Assert.Empty(missing.GetProperty("result").GetProperty("ItemsList").EnumerateArray());
        }

        [Fact]
        public async Task ATeamFolderIsListedForItsMemberAndRefusedToAnother()
        {
            string owner = await server.SignInNewUserAsync();
            int teamId = (await server.WebCoreAsync("WebClient", "CreateFolder", owner, ("name", "Team " + Guid.NewGuid().ToString("N")), ("parentFolderId", "7")))
                .GetProperty("teamId").GetInt32();

            JsonElement own = await MobileAsync(owner, "GetFolderSubItems", ("folderId", teamId.ToString()));
            Assert.False(own.TryGetProperty("errorCode", out _));
            Assert.Equal(teamId, own.GetProperty("result").GetProperty("CurrentFolder").GetProperty("Id").GetInt32());

            JsonElement other = await MobileAsync(await server.SignInNewUserAsync(), "GetFolderSubItems", ("folderId", teamId.ToString()));
            Assert.Equal(4011, other.GetProperty("errorCode").GetInt32());
        }

        [Fact]
        public async Task AFavoriteIsMarkedInTheListCannotBeAddedTwiceAndIsCancelled()
        {
            string token = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);
            int folderId = await FolderWithFilesAsync(token, "fav.txt");
            JsonElement file = (await MobileAsync(token, "GetFolderSubItems", ("folderId", folderId.ToString()))).GetProperty("result").GetProperty("ItemsList")[0];
            string favorite = file.GetProperty("Id").GetInt32() + ",2";

            Assert.True((await MobileAsync(token, "AddFavoriteByIds", ("Params", favorite + ",fav.txt"))).GetProperty("Success").GetBoolean());
            Assert.True(await IsFavourAsync(token, folderId));
            Assert.False((await MobileAsync(token, "AddFavoriteByIds", ("Params", favorite + ",fav.txt"))).TryGetProperty("Success", out _));

            Assert.True((await MobileAsync(token, "CancelFavoriteByIds", ("Params", favorite))).GetProperty("Success").GetBoolean());
            Assert.False(await IsFavourAsync(token, folderId));
        }

        [Fact]
        public async Task AShareToAMemberOutsideTheOrganisationIsRefused()
        {
            string admin = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);
            int folderId = await FolderWithFilesAsync(admin, "shared.txt");
            string data = $"{{\"OpFile\":\"{folderId},1\",\"Recipient\":\"999999,1\",\"Message\":\"mobile\",\"Time\":\"2099-01-01T00:00:00\"}}";

            Assert.Equal(6002, (await MobileAsync(admin, "SaveShare", ("data", data))).GetProperty("result").GetInt32());
            Assert.Equal(0L, await server.ExecuteScalarAsync($"SELECT COUNT(*) FROM DmsShareDoc WHERE EntryId = {folderId} AND EntryType = 1"));
        }

        [Fact]
        public async Task SearchFindsTheFileWhoseNameMatchesAndNamesTheCompanyRoot()
        {
            string token = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);
            string name = "m" + Guid.NewGuid().ToString("N").Substring(0, 8);
            int folderId = await FolderWithFilesAsync(token, name + ".txt", "other.txt");

            JsonElement found = await MobileAsync(token, "GetSearchResultListByMobile", ("searchFolderId", folderId.ToString()), ("searchKey", name + ".txt"), ("searchArea", "CUR"));
            Assert.Equal(0, found.GetProperty("result").GetInt32());
            Assert.Equal(1, found.GetProperty("endNum").GetInt32());
            Assert.Equal(name + ".txt", Assert.Single(found.GetProperty("docListInfo").GetProperty("FilesInfo").EnumerateArray()).GetProperty("name").GetString());

            JsonElement everywhere = await MobileAsync(token, "GetSearchResultListByMobile", ("searchFolderId", folderId.ToString()), ("searchKey", name + ".txt"), ("searchArea", "ALL"));
            string root = everywhere.GetProperty("docListInfo").GetProperty("FilesInfo")[0].GetProperty("relativePath").GetString().Split('\\')[0];
            Assert.Contains(root, new[] { "企业文档", "Public documents" });
        }

        private async Task<int> FolderWithFilesAsync(string token, params string[] fileNames)
        {
            int folderId = (await server.WebCoreAsync("WebClient", "CreateFolder", token, ("parentFolderId", "1"), ("name", "Mobile " + Guid.NewGuid().ToString("N"))))
                .GetProperty("folder").GetProperty("id").GetInt32();
            foreach (string fileName in fileNames)
            {
                await server.UploadAsync(token, folderId, fileName, Encoding.UTF8.GetBytes("content of " + fileName));
            }
            return folderId;
        }

        private async Task<bool> IsFavourAsync(string token, int folderId)
        {
            JsonElement list = await MobileAsync(token, "GetFolderSubItems", ("folderId", folderId.ToString()));
            return list.GetProperty("result").GetProperty("ItemsList")[0].GetProperty("IsFavour").GetBoolean();
        }

        private Task<JsonElement> MobileAsync(string token, string fun, params (string Name, string Value)[] fields)
        {
            return server.WebCoreAsync("DocMobileManager", fun, token, fields);
        }
    }
}
