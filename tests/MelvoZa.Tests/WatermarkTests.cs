using System;
using System.Linq;
using System.Net.Http;
using System.Text.Json;
using System.Threading.Tasks;
using SkiaSharp;
using Xunit;

namespace MelvoZa.Tests
{
    /// <summary>
    /// Watermarks set on a folder or on the system, and drawn on the preview (pictures, PDF pages) or the download of
    /// the files under them, as their action says.
    /// </summary>
    [Collection("server")]
    public class WatermarkTests
    {
        private readonly ServerFixture server;

        public WatermarkTests(ServerFixture server)
        {
            this.server = server;
        }

        [Fact]
        public async Task FolderWatermarkTextIsDrawnOnTheImagePreview()
        {
            string token = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);
            int folderId = await CreateFolderAsync(token, 1);
            await SetAsync(token, folderId, "marked", true, ".png", "<content><text>SECRET /{CA}</text><size>24</size><color>#000000</color><position>center</position><rotate>0</rotate><translateX>0</translateX><translateY>0</translateY><clarity>10</clarity><tiled>0</tiled></content>");
            await SetAsync(token, folderId, "", true, ".png", "");
            byte[] original = WhitePng();
            int fileId = (await server.UploadAsync(token, folderId, Guid.NewGuid().ToString("N") + ".png", original)).GetProperty("files")[0].GetProperty("fileId").GetInt32();

            using SKBitmap preview = SKBitmap.Decode(await PreviewAsync(token, fileId));

            Assert.Equal((200, 120), (preview.Width, preview.Height));
            Assert.All(Enumerable.Range(0, 200), x => Assert.True(preview.GetPixel(x, 5).Red > 200));
            Assert.Contains(Enumerable.Range(0, 200), x => preview.GetPixel(x, 60).Red < 100);
        }

        [Fact]
        public async Task DownloadWatermarkMarksTheDownloadAndNotThePreview()
        {
            string token = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);
            int folderId = await CreateFolderAsync(token, 1);
            await SetAsync(token, folderId, "download", true, ".png", Cfg("download"), "2");
            byte[] original = WhitePng();
            JsonElement file = (await server.UploadAsync(token, folderId, Guid.NewGuid().ToString("N") + ".png", original)).GetProperty("files")[0];
            int fileId = file.GetProperty("fileId").GetInt32();

            byte[] downloaded = await server.DownloadAsync(token, fileId);
            var request = new HttpRequestMessage(HttpMethod.Get, $"/Preview/GetOriginFile?x={fileId},{file.GetProperty("fileVerId").GetInt32()},{token}");
            request.Headers.Referrer = new Uri(server.Client.BaseAddress, "/preview.html");
            byte[] previewed = await (await server.Client.SendAsync(request)).Content.ReadAsByteArrayAsync();

            Assert.NotEqual(original, downloaded);
            Assert.NotNull(SKBitmap.Decode(downloaded));
            Assert.Equal(original, previewed);
        }

        [Fact]
        public async Task WatermarkIsDrawnOnThePdfPreviewOfAnOfficeDocument()
        {
            string token = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);
            int folderId = await CreateFolderAsync(token, 1);
            await SetAsync(token, folderId, "office", true, ".rtf", Cfg("office"));
            int fileId = (await server.UploadAsync(token, folderId, Guid.NewGuid().ToString("N") + ".rtf", System.Text.Encoding.ASCII.GetBytes("{\\rtf1 marked document}"))).GetProperty("files")[0].GetProperty("fileId").GetInt32();

            string pdf = System.Text.Encoding.Latin1.GetString(await PreviewAsync(token, fileId));

            Assert.StartsWith("%PDF", pdf);
            Assert.Contains("/Subtype/Image", pdf);
        }

        [Fact]
        public async Task PageWatermarkDataIsGivenForAMarkedFileAndNoneForAnUnmarkedOne()
        {
            string token = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);
            int folderId = await CreateFolderAsync(token, 1);
            await SetAsync(token, folderId, "page", true, ".png", Cfg("page"));
            int marked = (await server.UploadAsync(token, folderId, Guid.NewGuid().ToString("N") + ".png", WhitePng())).GetProperty("files")[0].GetProperty("fileId").GetInt32();
            int unmarked = (await server.UploadAsync(token, await CreateFolderAsync(token, 1), Guid.NewGuid().ToString("N") + ".png", WhitePng())).GetProperty("files")[0].GetProperty("fileId").GetInt32();

            JsonElement json = await server.WebCoreAsync("WatermarkManager", "GetWatermarkToJson", token, ("fileId", marked.ToString()));
            JsonElement noJson = await server.WebCoreAsync("WatermarkManager", "GetWatermarkToJson", token, ("fileId", unmarked.ToString()));
            JsonElement html = await WatermarkHtmlAsync(token, marked);
            JsonElement noHtml = await WatermarkHtmlAsync(token, unmarked);

            Assert.StartsWith("data:image/png;base64,", json.GetProperty("water")[0].GetProperty("picture").GetString());
            Assert.Empty(noJson.GetProperty("water").EnumerateArray());
            Assert.Contains("data:image/png;base64,", html.GetProperty("html").GetString());
            Assert.Equal(9, noHtml.GetProperty("result").GetInt32());
        }

        [Fact]
        public async Task FolderTakesItsOwnOrTheNearestInheritedWatermarkAboveItOrTheSystems()
        {
            string token = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);
            int top = await CreateFolderAsync(token, 1);
            int inheriting = await CreateFolderAsync(token, top);
            int own = await CreateFolderAsync(token, top);
            int belowOwn = await CreateFolderAsync(token, own);
            int unmarked = await CreateFolderAsync(token, 1);
            await SetAsync(token, top, "top", true, ".zzz", Cfg("top"));
            await SetAsync(token, own, "own", false, ".zzz", Cfg("own"));
            await SetAsync(token, 0, "system", true, ".zzz", Cfg("system"));
            try
            {
                Assert.Equal(new[] { "top" }, await NamesAsync(token, inheriting));
                Assert.Equal(new[] { "own" }, await NamesAsync(token, own));
                Assert.Equal(new[] { "top" }, await NamesAsync(token, belowOwn));
                Assert.Equal(new[] { "system" }, await NamesAsync(token, unmarked));
            }
            finally
            {
                foreach (var id in await IdsAsync(token, unmarked))
                {
                    await server.WebCoreAsync("WatermarkManager", "DeleteWatermark", token, ("watermarkId", id.ToString()));
                }
            }
        }

        [Fact]
        public async Task WatermarkIsChangedAndDeletedByIdAndAnUnknownIdOrFolderIsRefused()
        {
            string token = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);
            int folderId = await CreateFolderAsync(token, 1);
            await SetAsync(token, folderId, "first", true, ".zzz", Cfg("first"));
            int id = (await IdsAsync(token, folderId)).Single();

            JsonElement changed = await server.WebCoreAsync("WatermarkManager", "ChangeWatermark", token, ("folderId", folderId.ToString()), ("watermarkId", id.ToString()),
                ("watermarkName", "second"), ("watermarkCfg", Cfg("second")), ("watermarkFiletype", ".zzz"), ("watermarkAction", "1"), ("inherit", "true"));
            JsonElement read = await server.WebCoreAsync("WatermarkManager", "GetWatermarkByIdV5", token, ("watermarkId", id.ToString()));
            JsonElement noFolder = await server.WebCoreAsync("WatermarkManager", "ChangeWatermark", token, ("watermarkId", id.ToString()));
            JsonElement deleted = await server.WebCoreAsync("WatermarkManager", "DeleteWatermark", token, ("watermarkId", id.ToString()));
            JsonElement gone = await server.WebCoreAsync("WatermarkManager", "GetWatermarkById", token, ("watermarkId", id.ToString()));

            Assert.Equal(0, changed.GetProperty("result").GetInt32());
            Assert.Equal("second", read.GetProperty("watermark").GetProperty("WatermarkName").GetString());
            Assert.Equal("text second", JsonDocument.Parse(read.GetProperty("watermark").GetProperty("WatermarkCfg").GetString()).RootElement.GetProperty("text").GetString());
            Assert.Equal(-1, noFolder.GetProperty("result").GetInt32());
            Assert.Equal(0, deleted.GetProperty("result").GetInt32());
            Assert.Equal(1, gone.GetProperty("result").GetInt32());
            Assert.Empty(await IdsAsync(token, folderId));
        }

        private static byte[] WhitePng()
        {
            using var white = new SKBitmap(200, 120);
            white.Erase(SKColors.White);
            return SKImage.FromBitmap(white).Encode(SKEncodedImageFormat.Png, 100).ToArray();
        }

        private static string Cfg(string text)
        {
            return $"<content><text>text {text}</text><size>20</size><color>#FF0000</color><position>center</position><rotate>30</rotate><translateX>0</translateX><translateY>0</translateY></content>";
        }

        private async Task<int> CreateFolderAsync(string token, int parentFolderId)
        {
            JsonElement created = await server.WebCoreAsync("WebClient", "CreateFolder", token, ("parentFolderId", parentFolderId.ToString()), ("name", "Watermark " + Guid.NewGuid().ToString("N")));
            return created.GetProperty("folder").GetProperty("id").GetInt32();
        }

        private async Task SetAsync(string token, int folderId, string name, bool inherit, string fileTypes, string cfg, string action = "1")
        {
            JsonElement set = await server.WebCoreAsync("WatermarkManager", "SetWatermark", token, ("folderId", folderId.ToString()), ("watermarkName", name),
                ("inherit", inherit.ToString()), ("watermarkFiletype", fileTypes), ("watermarkAction", action), ("watermarkType", "0"), ("watermarkCfg", cfg));
            Assert.Equal(0, set.GetProperty("result").GetInt32());
        }

        private async Task<JsonElement> ListAsync(string token, int folderId)
        {
            return (await server.WebCoreAsync("WatermarkManager", "GetWatermarkByFolderId", token, ("folderId", folderId.ToString()))).GetProperty("watermarklist");
        }

        private async Task<string[]> NamesAsync(string token, int folderId)
        {
            return (await ListAsync(token, folderId)).EnumerateArray().Select(w => w.GetProperty("WatermarkName").GetString()).ToArray();
        }

        private async Task<int[]> IdsAsync(string token, int folderId)
        {
            return (await ListAsync(token, folderId)).EnumerateArray().Select(w => w.GetProperty("WatermarkId").GetInt32()).ToArray();
        }

        /// <summary>
        /// The watermark HTML of a page, asked as a signed-in browser does (its token in the cookie).
        /// </summary>
        private async Task<JsonElement> WatermarkHtmlAsync(string token, int fileId)
        {
            var request = new HttpRequestMessage(HttpMethod.Post, "/WebCore") { Content = new FormUrlEncodedContent(new[] {
                new System.Collections.Generic.KeyValuePair<string, string>("module", "WatermarkManager"), new("fun", "GetWatermarkHtml"), new("fileId", fileId.ToString()) }) };
            request.Headers.Add("Cookie", "token=" + token);
            return JsonDocument.Parse(await (await server.Client.SendAsync(request)).Content.ReadAsStringAsync()).RootElement;
        }

        /// <summary>
        /// The file the image preview shows, once the converter has made it, read as the preview page does.
        /// </summary>
        private async Task<byte[]> PreviewAsync(string token, int fileId)
        {
            JsonElement data = default;
            for (int i = 0; i < 120; i++)
            {
                data = JsonDocument.Parse(await server.Client.GetStringAsync($"/Preview/GetPreviewPara?fileId={fileId}&token={token}")).RootElement.GetProperty("data");
                if (data.GetProperty("controller").GetString() != "preview/controllers/status/waittingpreview")
                {
                    break;
                }
                await Task.Delay(500);
            }
            var request = new HttpRequestMessage(HttpMethod.Get, new Uri(data.GetProperty("fileUrl").GetString()).PathAndQuery);
            request.Headers.Referrer = new Uri(server.Client.BaseAddress, "/preview.html");
            return await (await server.Client.SendAsync(request)).Content.ReadAsByteArrayAsync();
        }
    }
}
