using System;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using Xunit;

namespace MelvoZa.Tests
{
    /// <summary>
    /// The preview diagnostics (ConvertPreview, PreviewFixManager): the conversions and thumbnail tasks listed by
    /// state, redone by a converter (queued again for the converter) or removed.
    /// </summary>
    [Collection("server")]
    public class ConversionTests
    {
        private static readonly byte[] Png = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mP8z8BQDwAEhQGAhKmMIQAAAABJRU5ErkJggg==");

        private readonly ServerFixture server;

        public ConversionTests(ServerFixture server)
        {
            this.server = server;
        }

        [Fact]
        public async Task ConversionsAreListedAndARedoneOneIsConvertedAgain()
        {
            string token = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);
            (string name, int fileId, int verId) = await PreviewedAsync(token, ".png", Png, 1);

            JsonElement redo = await server.WebCoreAsync("ConvertPreview", "UpdateReportConver", token, ("filelist", verId + "|ImageConverter,"));
            await ConvertStatusAsync(token, verId, 1);
            // The converter took it again and stored a second converted file.
            Assert.Equal(0, redo.GetProperty("result").GetInt32());
            Assert.Equal(2L, Convert.ToInt64(await server.ExecuteScalarAsync($"select count(*) from DmsFileVerGuid where FileVerId = {verId}")));

            // Redone by a converter that the converter service doesn't run, it stays in the waiting list.
            JsonElement byType = await server.WebCoreAsync("ConvertPreview", "UpdateReportConverType", token, ("FileVerIdList", verId.ToString()), ("ConverterList", "PdfJsConverter"));
            JsonElement waiting = (await server.WebCoreAsync("PreviewFixManager", "GetWaitConversionList", token, ("pageNum", "1"), ("pageSize", "10"), ("fileName", name)))
                .GetProperty("fileConversionList");
            JsonElement counts = (await server.WebCoreAsync("PreviewFixManager", "GetConversionCountGroupByState", token)).GetProperty("conversionStateCount");

            Assert.Equal(0, byType.GetProperty("result").GetInt32());
            Assert.Equal("PdfJsConverter", Assert.Single(waiting.EnumerateArray()).GetProperty("ConvType").GetString());
            Assert.Equal(verId, waiting[0].GetProperty("FileVerId").GetInt32());
            Assert.True(counts.GetProperty("success").GetInt32() >= 1 && counts.GetProperty("wait").GetInt32() >= 1);
        }

        [Fact]
        public async Task FailedConversionIsListedWithItsErrorQueuedAgainAndRemoved()
        {
            string token = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);
            (string name, int fileId, int verId) = await PreviewedAsync(token, ".png", Encoding.UTF8.GetBytes("no image"), 5300);

            JsonElement errors = await ErrorsAsync(token, "GetAllFileConvErrorEntity", name);
            JsonElement counts = (await server.WebCoreAsync("PreviewFixManager", "GetConversionCountGroupByState", token)).GetProperty("conversionStateCount");
            JsonElement again = await server.WebCoreAsync("PreviewFixManager", "ReconvertFileVer", token, ("fileVerIds", verId.ToString()), ("systemTypes", "1"));
            JsonElement badId = await server.WebCoreAsync("PreviewFixManager", "ReconvertFileVer", token, ("fileVerIds", "abc"), ("systemTypes", "1"));

            JsonElement error = Assert.Single(errors.EnumerateArray());
            Assert.Equal(verId, error.GetProperty("FileVerId").GetInt32());
            Assert.Equal("not an image", error.GetProperty("ConvError").GetString());
            Assert.True(counts.GetProperty("error").GetInt32() >= 1);
            Assert.Equal(0, again.GetProperty("result")[0].GetProperty("result").GetInt32());
            Assert.Equal(1, badId.GetProperty("result")[0].GetProperty("result").GetInt32());

            // Failed again by the converter, then removed from the errors.
            await ConvertStatusAsync(token, verId, 5300);
            await server.WebCoreAsync("PreviewFixManager", "DeleteFileConvErrorEntity", token, ("fileVerIds", verId.ToString()), ("systemTypes", "1"));
            Assert.Empty((await ErrorsAsync(token, "GetAllFileConvErrorEntity", name)).EnumerateArray());
        }

        [Fact]
        public async Task FailedThumbnailIsListedCountedAndRemoved()
        {
            string token = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);
            string name = Guid.NewGuid().ToString("N") + ".png";
            JsonElement file = (await server.UploadAsync(token, 7, name, Encoding.UTF8.GetBytes("no image"))).GetProperty("files")[0];
            await server.Client.GetAsync($"/Thumbnails/default/{file.GetProperty("fileId").GetInt32()}.jpg?token={token}");
            JsonElement errors = default;
            for (int i = 0; i < 60 && (i == 0 || errors.GetArrayLength() == 0); i++)
            {
                await Task.Delay(500);
                errors = await ErrorsAsync(token, "GetAllFileThumConvErrorEntity", name);
            }
            JsonElement counts = (await server.WebCoreAsync("PreviewFixManager", "GetConversionCountGroupByState", token)).GetProperty("conversionStateCount");

            Assert.Equal(file.GetProperty("fileVerId").GetInt32(), Assert.Single(errors.EnumerateArray()).GetProperty("FileVerId").GetInt32());
            Assert.True(counts.GetProperty("thumerror").GetInt32() >= 1);
            await server.WebCoreAsync("PreviewFixManager", "DeleteThumFileConvErrorEntity", token, ("fileVerIds", file.GetProperty("fileVerId").GetInt32().ToString()));
            Assert.Empty((await ErrorsAsync(token, "GetAllFileThumConvErrorEntity", name)).EnumerateArray());
        }

        [Fact]
        public async Task ReportOfAFailedPreviewIsListedMarkedHandledAndDeleted()
        {
            string token = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);
            (string name, int fileId, int verId) = await PreviewedAsync(token, ".png", Png, 1);
            // A user's report of the preview (nothing in this program writes one).
            await server.ExecuteAsync("insert into DmsFileConvertionReport (FileId, FileVerId, FileName, FileExtName, FileConverType, FileConverState, LastReportDateTime, " +
                $"LastAccount, LastReportType, LastReportRemark, CreateDateTime, Status) values ({fileId}, {verId}, '{name}', '.png', 'ImageConverter', 5200, now(), 'admin', 1, 'blank page', now(), 0)");

            JsonElement listed = await ReportsAsync(token, name, "0");
            await server.WebCoreAsync("ConvertPreview", "UpdateFileConversionReport", token, ("fileVerId", verId.ToString()));
            JsonElement handled = await ReportsAsync(token, name, "1");
            await server.WebCoreAsync("ConvertPreview", "DeleteFileConversionReport", token, ("fileVerId", verId.ToString()));

            JsonElement report = Assert.Single(listed.EnumerateArray());
            Assert.Equal("blank page", report.GetProperty("LastReportRemark").GetString());
            Assert.Equal("ImageConverter", report.GetProperty("ChangeConverter").GetString());
            Assert.Single(handled.EnumerateArray());
            Assert.Empty((await ReportsAsync(token, name, "")).EnumerateArray());
        }

        [Fact]
        public async Task ConverterListLeavesOutThoseOfUnlicensedModules()
        {
            string token = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);

            string items = (await server.WebCoreAsync("ConvertPreview", "GetAllConverterItems", token)).GetProperty("resultCon").GetString();
            string[] types = JsonDocument.Parse(items).RootElement.EnumerateArray().Select(c => c.GetProperty("type").GetString()).ToArray();

            Assert.Contains("ImageConverter", types);
            Assert.DoesNotContain("OWAConverter", types);
            Assert.DoesNotContain("WebOfficeConverter", types);
        }

        /// <summary>
        /// Uploads a file, asks for its preview (which queues its conversion) and waits for the conversion status.
        /// </summary>
        private async Task<(string, int, int)> PreviewedAsync(string token, string extension, byte[] content, int status)
        {
            string name = Guid.NewGuid().ToString("N") + extension;
            JsonElement file = (await server.UploadAsync(token, 7, name, content)).GetProperty("files")[0];
            await server.Client.GetStringAsync($"/Preview/GetPreviewPara?fileId={file.GetProperty("fileId").GetInt32()}&token={token}");
            await ConvertStatusAsync(token, file.GetProperty("fileVerId").GetInt32(), status);
            return (name, file.GetProperty("fileId").GetInt32(), file.GetProperty("fileVerId").GetInt32());
        }

        /// <summary>
        /// Waits until the diagnostics answer the version's conversion status (1 once converted, else its state).
        /// </summary>
        private async Task ConvertStatusAsync(string token, int verId, int status)
        {
            int current = 0;
            for (int i = 0; i < 120 && current != status; i++)
            {
                await Task.Delay(500);
                current = (await server.WebCoreAsync("ConvertPreview", "GetConvertStatus", token, ("fileVerId", verId.ToString()), ("browserPlatform", "1")))
                    .GetProperty("convStatus").GetInt32();
            }
            Assert.Equal(status, current);
        }

        private async Task<JsonElement> ReportsAsync(string token, string fileName, string state)
        {
            return (await server.WebCoreAsync("ConvertPreview", "GetFileConversionReportList", token, ("pagesize", "10"), ("pageNum", "1"), ("fileName", fileName),
                ("fileReportState", state))).GetProperty("fileConvertionList");
        }

        private async Task<JsonElement> ErrorsAsync(string token, string fun, string fileName)
        {
            return (await server.WebCoreAsync("PreviewFixManager", fun, token, ("pageNum", "1"), ("pageSize", "10"), ("fileName", fileName))).GetProperty("fileConvError");
        }
    }
}
