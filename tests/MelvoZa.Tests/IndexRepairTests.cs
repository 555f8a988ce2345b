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
    /// The index states of files and their contents, their repair, and the folders' content analyzers.
    /// </summary>
    [Collection("server")]
    public class IndexRepairTests
    {
        private readonly ServerFixture server;

        public IndexRepairTests(ServerFixture server)
        {
            this.server = server;
        }

        [Fact]
        public async Task AFailedFileIsListedAndReindexedAndFoundAgain()
        {
            string token = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);
            string word = "repair" + Guid.NewGuid().ToString("N").Substring(0, 8);
            int fileId = (await server.UploadAsync(token, 1, "repair.txt", Encoding.UTF8.GetBytes("text " + word))).GetProperty("files")[0].GetProperty("fileId").GetInt32();
            using var search = new HttpClient();
            await search.DeleteAsync("http://127.0.0.1:19200/file/_doc/" + fileId + "?refresh=true");
            await server.WebCoreAsync("IndexFix", "UpdateIndex", token, ("objectIds", fileId.ToString()), ("objType", "1"), ("indexState", "4"));

            JsonElement failed = await server.WebCoreAsync("IndexFix", "GetCurIndexFailedFileList", token, ("pageSize", "1000"));
            Assert.Contains(failed.GetProperty("filelist").EnumerateArray(), f => f.GetProperty("id").GetInt32() == fileId);
            Assert.Equal(0, await FoundAsync(search, word));

            Assert.Equal(0, (await server.WebCoreAsync("IndexFix", "ChangeCurIndexFile", token, ("fileIds", fileId + ",x"))).GetProperty("result").GetInt32());
            JsonElement after = await server.WebCoreAsync("IndexFix", "GetCurIndexFailedFileList", token, ("pageSize", "1000"));
            Assert.DoesNotContain(after.GetProperty("filelist").EnumerateArray(), f => f.GetProperty("id").GetInt32() == fileId);
            Assert.Equal(1, await FoundAsync(search, word));
        }

        [Fact]
        public async Task ContentReindexKeepsTextFilesAndSetsOthersNotSupported()
        {
            string token = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);
            int text = (await server.UploadAsync(token, 1, "content.txt", Encoding.UTF8.GetBytes("abc"))).GetProperty("files")[0].GetProperty("fileId").GetInt32();
            int binary = (await server.UploadAsync(token, 1, "content.bin", new byte[4])).GetProperty("files")[0].GetProperty("fileId").GetInt32();
            foreach (int id in new[] { text, binary })
            {
                await server.WebCoreAsync("IndexFix", "ChangeFileIndexState", token, ("fileId", id.ToString()), ("indexState", "4"));
            }
            JsonElement failed = await server.WebCoreAsync("IndexFix", "GetCurIndexFailedFileContentList", token, ("pageSize", "1000"));
            Assert.Contains(failed.GetProperty("filelist").EnumerateArray(), f => f.GetProperty("id").GetInt32() == binary);

            await server.WebCoreAsync("IndexFix", "ChangeCurIndexFileContent", token, ("fileIds", text + "," + binary));

            JsonElement normal = await server.WebCoreAsync("IndexFix", "GetIndexList", token, ("topN", "1000"), ("objType", "2"), ("indexState", "2"));
            JsonElement notSupported = await server.WebCoreAsync("IndexFix", "GetIndexList", token, ("topN", "1000"), ("objType", "2"), ("indexState", "5"));
            Assert.Contains(normal.GetProperty("indexList").EnumerateArray(), i => i.GetProperty("ObjectId").GetInt32() == text);
            Assert.Contains(notSupported.GetProperty("indexList").EnumerateArray(), i => i.GetProperty("ObjectId").GetInt32() == binary);
            Assert.Equal(1, (await server.WebCoreAsync("IndexFix", "ChangeIndexCoreState", token, ("coreId", "999999"), ("coreState", "0"))).GetProperty("result").GetInt32());
        }

        [Fact]
        public async Task FolderAnalyzersAreAddedChangedAndDeletedAndConfirmingClearsTheirStates()
        {
            string token = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);
            int folderId = (await server.WebCoreAsync("WebClient", "CreateFolder", token, ("parentFolderId", "1"), ("name", "analyzers " + Guid.NewGuid().ToString("N")))).GetProperty("folder").GetProperty("id").GetInt32();
            int first = (await server.WebCoreAsync("ContentAnalyzerManager", "AddContentAnalyzer", token, ("folderId", folderId.ToString()), ("title", "A"), ("name", "keyword"))).GetProperty("analyzerId").GetInt32();
            int second = (await server.WebCoreAsync("ContentAnalyzerManager", "AddContentAnalyzer", token, ("folderId", folderId.ToString()), ("title", "B"), ("name", "regex"))).GetProperty("analyzerId").GetInt32();
            await server.WebCoreAsync("ContentAnalyzerManager", "ChangeContentAnalyzer", token, ("folderId", folderId.ToString()), ("analyzerId", first.ToString()), ("title", "A2"), ("name", "keyword"));
            await server.WebCoreAsync("ContentAnalyzerManager", "DeleteContentAnalyzer", token, ("analyzerId", second.ToString()));
            int fileId = (await server.UploadAsync(token, folderId, "analyzed.txt", new byte[2])).GetProperty("files")[0].GetProperty("fileId").GetInt32();
            await server.ExecuteAsync($"INSERT INTO DmsCAnalyzerState (FileId, State) VALUES ({fileId}, 2)");

            JsonElement list = await server.WebCoreAsync("ContentAnalyzerManager", "GetContentAnalyzerList", token, ("folderId", folderId.ToString()));
            Assert.Equal(new[] { "A2" }, list.GetProperty("contentAnalyzerList").EnumerateArray().Select(a => a.GetProperty("Title").GetString()));
            Assert.Equal(7, (await server.WebCoreAsync("ContentAnalyzerManager", "GetContentAnalyzerList", token, ("folderId", "0"))).GetProperty("result").GetInt32());
            Assert.Equal(801, (await server.WebCoreAsync("ContentAnalyzerManager", "AddContentAnalyzer", token, ("folderId", "999999"), ("title", "X"))).GetProperty("result").GetInt32());
            Assert.Contains((await server.WebCoreAsync("CanalyzerFixManager", "GetCAnalyzerExStateList", token, ("pageSize", "1000"))).GetProperty("filelist").EnumerateArray(), f => f.GetProperty("id").GetInt32() == fileId);
            Assert.Equal(0, (await server.WebCoreAsync("CanalyzerFixManager", "ChangeCAnalyzerState", token, ("fileIds", fileId.ToString()))).GetProperty("result").GetInt32());
            Assert.Equal(1, (await server.WebCoreAsync("CanalyzerFixManager", "ChangeCAnalyzerState", token, ("fileIds", fileId.ToString()))).GetProperty("result").GetInt32());
        }

        private static async Task<int> FoundAsync(HttpClient search, string word)
        {
            HttpResponseMessage response = await search.PostAsync("http://127.0.0.1:19200/file/_search",
                new StringContent("{\"query\":{\"query_string\":{\"query\":\"filecontent:" + word + "\"}}}", Encoding.UTF8, "application/json"));
            return JsonDocument.Parse(await response.Content.ReadAsStringAsync()).RootElement.GetProperty("hits").GetProperty("hits").GetArrayLength();
        }
    }
}
