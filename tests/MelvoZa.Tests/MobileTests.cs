using System;
using System.Text.Json;
using System.Threading.Tasks;
using Xunit;

namespace MelvoZa.Tests
{
    /// <summary>
    /// N1: the mobile handlers (MobileManager): the users' pictures as data addresses.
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
    }
}
