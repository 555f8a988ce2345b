using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using Xunit;

namespace MelvoZa.Tests
{
    /// <summary>
    /// The pictures of ImageTypeController: a cut picture becomes the user's avatar, uploaded head pictures are
    /// zoomed to fit, custom file icon types are recorded and deleted.
    /// </summary>
    [Collection("server")]
    public class ImageTests
    {
        private readonly ServerFixture server;

        public ImageTests(ServerFixture server)
        {
            this.server = server;
        }

        [Fact]
        public async Task CutPartOfAPictureBecomesTheUserAvatar()
        {
            string token = await server.SignInNewUserAsync();
            string picture = "data:image/bmp;base64," + Convert.ToBase64String(ThumbnailTests.Bmp(400, 300));

            JsonElement cut = await PostAsync("ImgCut", token, ("mainImgPath", picture), ("imgX", "100"), ("imgY", "50"), ("imgWidth", "200"), ("imgHeight", "120"), ("resetChoose", "false"));
            int identityId = (await server.WebCoreAsync("WebClient", "GetUserByTokenInPreview", token)).GetProperty("userInfo").GetProperty("identityId").GetInt32();

            Assert.True(cut.GetProperty("result").GetBoolean());
            Assert.Equal((200, 120), ThumbnailTests.JpegSize(await server.Client.GetByteArrayAsync($"/ImageType/GetUserAvatar?userId={identityId}&token={token}")));
        }

        [Fact]
        public async Task UploadedHeadPicturesAreZoomedToFit()
        {
            string token = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);
            byte[] small = ThumbnailTests.Bmp(100, 80);

            JsonElement large = await UploadAsync("HeadUpload", token, ThumbnailTests.Bmp(600, 400), "image/bmp");
            JsonElement kept = await UploadAsync("HeadUpload", token, small, "image/bmp");
            JsonElement team = await UploadAsync("TeamHeadUpload", token, ThumbnailTests.Bmp(600, 400), "image/bmp");

            Assert.Equal((300, 200), ThumbnailTests.JpegSize(Convert.FromBase64String(large.GetProperty("result").GetString().Split(',')[1])));
            Assert.Equal("data:image/png;base64," + Convert.ToBase64String(small), kept.GetProperty("result").GetString());
            Assert.Equal((300, 300), ThumbnailTests.JpegSize(Convert.FromBase64String(team.GetProperty("base64").GetString())));
        }

        [Fact]
        public async Task PicturesThatCantBeUsedAnswerTheCodesErrors()
        {
            string token = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);
            string picture = "data:image/bmp;base64," + Convert.ToBase64String(ThumbnailTests.Bmp(40, 40));

            JsonElement notAnImage = await UploadAsync("HeadUpload", token, Encoding.UTF8.GetBytes("no image"), "image/png");
            JsonElement badCut = await PostAsync("ImgCut", token, ("mainImgPath", "data:image/png;base64,%%"), ("imgX", "0"), ("imgY", "0"), ("imgWidth", "10"), ("imgHeight", "10"), ("resetChoose", "false"));
            JsonElement badTeam = await PostAsync("SaveUserAvatar", token, ("uploadAvatar", picture), ("isChangedAvatar", "true"), ("teamId", "999999"));
            byte[] noAvatar = await server.Client.GetByteArrayAsync($"/ImageType/GetUserAvatar?userId=999999&token={token}");

            Assert.Equal("3", notAnImage.GetProperty("msg").GetString());
            Assert.False(badCut.GetProperty("result").GetBoolean());
            Assert.Equal(-1, badTeam.GetProperty("result").GetInt32());
            Assert.Equal("GIF89a", Encoding.ASCII.GetString(noAvatar, 0, 6));
        }

        [Fact]
        public async Task IconTypeIsRecordedUntilDeleted()
        {
            string token = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);
            string name = "Icon" + Guid.NewGuid().ToString("N").Substring(0, 8);
            var form = new MultipartFormDataContent { { new StringContent(name), "iconTypeName" } };
            foreach (string size in new[] { "16", "32", "48" })
            {
                form.Add(new ByteArrayContent(ThumbnailTests.Bmp(4, 4)), "icon" + size, size + ".bmp");
            }

            JsonElement uploaded = JsonDocument.Parse(await (await server.Client.PostAsync($"/ImageType/UploadImageType?token={token}", form)).Content.ReadAsStringAsync()).RootElement;
            string listed = (await server.WebCoreAsync("SystemManager", "GetIconTypesAll", token)).GetProperty("IconTypesList").GetRawText();
            var paths = new List<(string, string)> { ("iconTypeName", name.ToLower()) };
            foreach (string size in new[] { "16", "32", "48" })
            {
                paths.Add(("iconTypeNamePath" + size, $"external/icon-file-type/custom/{size}/{name.ToLower()}_{uploaded.GetProperty("modifiedTimestamp")}.png"));
            }
            JsonElement deleted = await PostAsync("DelImageType", token, paths.ToArray());
            JsonElement deletedAgain = await PostAsync("DelImageType", token, paths.ToArray());

            Assert.Equal("Success", uploaded.GetProperty("msg").GetString());
            Assert.Contains("\"" + name.ToLower() + "\"", listed);
            Assert.Equal("Success", deleted.GetString());
            Assert.Equal("UnSuccess", deletedAgain.GetString());
        }

        [Fact]
        public async Task IconTypeDeleteLeavesFilesOutsideItsIconFolders()
        {
            string token = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);
            string name = "icon" + Guid.NewGuid().ToString("N").Substring(0, 8);
            var form = new MultipartFormDataContent { { new StringContent(name), "iconTypeName" } };
            foreach (string size in new[] { "16", "32", "48" })
            {
                form.Add(new ByteArrayContent(ThumbnailTests.Bmp(4, 4)), "icon" + size, size + ".bmp");
            }
            JsonElement uploaded = JsonDocument.Parse(await (await server.Client.PostAsync($"/ImageType/UploadImageType?token={token}", form)).Content.ReadAsStringAsync()).RootElement;
            string timestamp = uploaded.GetProperty("modifiedTimestamp").ToString();

            await PostAsync("DelImageType", token, ("iconTypeName", name), ("iconTypeNamePath16", $"Content/images/fileIcons/{name}32.png"),
                ("iconTypeNamePath32", $"external/icon-file-type/custom/32/{name}_{timestamp}.png"), ("iconTypeNamePath48", $"external/icon-file-type/custom/48/{name}_{timestamp}.png"));

            Assert.True(System.IO.File.Exists(System.IO.Path.Combine(server.StorageFolder, "shared", "Content", "images", "fileIcons", name + "32.png")));
        }

        private async Task<JsonElement> PostAsync(string action, string token, params (string Name, string Value)[] fields)
        {
            var form = new Dictionary<string, string>();
            foreach (var field in fields)
            {
                form[field.Name] = field.Value;
            }
            HttpResponseMessage response = await server.Client.PostAsync($"/ImageType/{action}?token={token}", new FormUrlEncodedContent(form));
            return JsonDocument.Parse(await response.Content.ReadAsStringAsync()).RootElement;
        }

        private async Task<JsonElement> UploadAsync(string action, string token, byte[] content, string contentType)
        {
            var file = new ByteArrayContent(content);
            file.Headers.ContentType = new MediaTypeHeaderValue(contentType);
            HttpResponseMessage response = await server.Client.PostAsync($"/ImageType/{action}?token={token}", new MultipartFormDataContent { { file, "file", "picture" } });
            return JsonDocument.Parse(await response.Content.ReadAsStringAsync()).RootElement;
        }
    }
}
