using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using Xunit;

namespace MelvoZa.Tests
{
    /// <summary>
    /// The OCR types, their configuration and the folders' strategies are kept; OCR itself answers unlicensed.
    /// </summary>
    [Collection("server")]
    public class OcrTests
    {
        private readonly ServerFixture server;

        public OcrTests(ServerFixture server)
        {
            this.server = server;
        }

        [Fact]
        public async Task OcrConfigurationIsSavedAndReadBackAndOcrIsUnlicensed()
        {
            string token = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);
            int typeId = (await server.WebCoreAsync("OCRManager", "AddType", token, ("data", "{\"TypeName\":\"Invoice\"}"))).GetProperty("typeId").GetInt32();
            await server.WebCoreAsync("OCRManager", "SaveConfig", token, ("typeId", typeId.ToString()), ("t_config", "[{\"name\":\"amount\",\"attrId\":5}]"), ("img_config", "[{\"width\":100}]"));

            JsonElement config = await server.WebCoreAsync("OCRManager", "GetConfig", token, ("typeId", typeId.ToString()));
            JsonElement type = await server.WebCoreAsync("OCRManager", "GetType", token, ("typeId", typeId.ToString()));

            Assert.Equal("amount", config.GetProperty("data")[0].GetProperty("name").GetString());
            Assert.Equal(5, config.GetProperty("data")[0].GetProperty("attrId").GetInt32());
            Assert.Equal(100, config.GetProperty("imgData")[0].GetProperty("width").GetInt32());
            Assert.Equal(2, type.GetProperty("type").GetProperty("TypeState").GetInt32());
            Assert.Equal(2402, (await server.WebCoreAsync("OCRManager", "IsOcrlic", token)).GetProperty("result").GetInt32());
        }

        [Fact]
        public async Task OcrRequestsRefuseBadInputAndAFolderKeepsOneStrategy()
        {
            string token = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);
            Assert.Equal(7, (await server.WebCoreAsync("OCRManager", "SaveConfig", token, ("typeId", "0"), ("t_config", "[]"))).GetProperty("result").GetInt32());
            Assert.Equal(7, (await server.WebCoreAsync("OCRManager", "AddType", token, ("data", "not json"))).GetProperty("result").GetInt32());
            int folderId = (await server.WebCoreAsync("WebClient", "CreateFolder", token, ("parentFolderId", "1"), ("name", "ocr " + System.Guid.NewGuid().ToString("N")))).GetProperty("folder").GetProperty("id").GetInt32();
            int first = (await server.WebCoreAsync("OCRManager", "SaveStrategy", token, ("data", "{\"FolderId\":" + folderId + ",\"OcrType\":1,\"ModePdf\":true}"))).GetProperty("StrategyId").GetInt32();
            int second = (await server.WebCoreAsync("OCRManager", "SaveStrategy", token, ("data", "{\"FolderId\":" + folderId + ",\"OcrType\":1,\"ModeImage\":true}"))).GetProperty("StrategyId").GetInt32();

            JsonElement strategy = (await server.WebCoreAsync("OCRManager", "GetStrategy", token, ("folderId", folderId.ToString()))).GetProperty("strategy");
            Assert.Equal(first, second);
            Assert.False(strategy.GetProperty("ModePdf").GetBoolean());
            Assert.True(strategy.GetProperty("ModeImage").GetBoolean());

            await server.WebCoreAsync("OCRManager", "SaveStrategy", token, ("data", "{\"StrategyId\":" + first + ",\"FolderId\":" + folderId + ",\"OcrType\":0}"));
            Assert.Equal(JsonValueKind.Null, (await server.WebCoreAsync("OCRManager", "GetStrategy", token, ("folderId", folderId.ToString()))).GetProperty("strategy").ValueKind);
        }
    }
}
