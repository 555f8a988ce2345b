using System;
using System.Linq;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using Xunit;

namespace MelvoZa.Tests
{
    /// <summary>
    /// The search result lists of WebClient: a search by name or content below a folder, one page of the hits
    /// with their paths of names.
    /// </summary>
    [Collection("server")]
    public class SearchListTests
    {
        private readonly ServerFixture server;

        public SearchListTests(ServerFixture server)
        {
            this.server = server;
        }

        [Fact]
        public async Task TheSearchListFindsTheFilesOfTheWordBelowTheFolderFromTheStartNumber()
        {
            string token = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);
            string folderName = "List " + Guid.NewGuid().ToString("N");
            int folderId = (await server.WebCoreAsync("WebClient", "CreateFolder", token, ("parentFolderId", "1"), ("name", folderName))).GetProperty("folder").GetProperty("id").GetInt32();
            string word = "w" + Guid.NewGuid().ToString("N");
            await server.UploadAsync(token, folderId, word + " one.txt", Encoding.UTF8.GetBytes("a"));
            await server.UploadAsync(token, folderId, "two.txt", Encoding.UTF8.GetBytes("b " + word));
            await server.UploadAsync(token, 1, word + " elsewhere.txt", Encoding.UTF8.GetBytes("c"));
            string query = $"(filename:{word} OR filecontent:{word}) AND filepath:({folderId})";

            JsonElement found = await SearchAsync(token, query, "0");
            Assert.Equal(0, found.GetProperty("result").GetInt32());
            Assert.Equal(2, found.GetProperty("endNum").GetInt32());
            JsonElement[] files = found.GetProperty("docListInfo").GetProperty("FilesInfo").EnumerateArray().ToArray();
            Assert.Equal(new[] { "two.txt", word + " one.txt" }, files.Select(f => f.GetProperty("name").GetString()).OrderBy(n => n, StringComparer.Ordinal));
            Assert.All(files, f => Assert.EndsWith(@"\" + folderName, f.GetProperty("relativePath").GetString()));

            JsonElement second = await SearchAsync(token, query, "1");
            Assert.Single(second.GetProperty("docListInfo").GetProperty("FilesInfo").EnumerateArray());
        }

        [Fact]
        public async Task TheEnterpriseFacetSearchCountsTheFilesOfTheSubfoldersTheUserMayRead()
        {
            string token = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);
            int folderId = (await server.WebCoreAsync("WebClient", "CreateFolder", token, ("parentFolderId", "1"), ("name", "Facets " + Guid.NewGuid().ToString("N")))).GetProperty("folder").GetProperty("id").GetInt32();
            string word = "e" + Guid.NewGuid().ToString("N");
            await server.UploadAsync(token, folderId, word + "1.txt", Encoding.UTF8.GetBytes("a"));
            await server.UploadAsync(token, folderId, word + "2.txt", Encoding.UTF8.GetBytes("b"));
            string search = "{\"size\":0,\"query\":{\"query_string\":{\"query\":\"filename:" + word + "*\"}},\"aggs\":{\"fileextname\":{\"terms\":{\"field\":\"fileextname\"}}}}";

            JsonElement facets = (await server.WebCoreAsync("WebClient", "GetFileFacetSearch", token, ("searchXml", search), ("facetType", "2"), ("facetLength", "2"), ("searchLocation", "enterprise"))).GetProperty("facetList");

            Assert.Equal(".txt 2", Assert.Single(facets.GetProperty("fileextname").EnumerateArray().Select(f => $"{f.GetProperty("Name")} {f.GetProperty("Count")}")));
        }

        [Fact]
        public async Task TheSearchListTakesAQueryAndAMissingViewIdAnswersNothing()
        {
            string token = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);
            string word = "q" + Guid.NewGuid().ToString("N");
            await server.UploadAsync(token, 1, word + ".txt", Encoding.UTF8.GetBytes("x"));

            JsonElement found = await server.WebCoreAsync("WebClient", "GetMapSearchResultList", token, ("mnId", "1"), ("docViewId", "0"), ("startNum", "0"),
                ("searchXml", "filename:" + word), ("searchType", "File"));
            Assert.Equal(1, found.GetProperty("endNum").GetInt32());
            Assert.Equal(word + ".txt", found.GetProperty("docListInfo").GetProperty("FilesInfo")[0].GetProperty("name").GetString());

            JsonElement none = await server.WebCoreAsync("WebClient", "GetMapSearchResultList", token, ("mnId", "1"), ("docViewId", "x"), ("searchXml", "filename:" + word));
            Assert.False(none.TryGetProperty("docListInfo", out _));
        }

        [Fact]
        public async Task TheSearchAndTheSuggestionsNameOnlyTheFilesTheUserMayRead()
        {
            string other = await server.SignInNewUserAsync();
            string reader = await server.SignInNewUserAsync();
            string admin = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);
            int folderId = (await server.WebCoreAsync("WebClient", "CreateFolder", admin, ("parentFolderId", "1"), ("name", "Closed " + Guid.NewGuid().ToString("N")))).GetProperty("folder").GetProperty("id").GetInt32();
            string word = "r" + Guid.NewGuid().ToString("N");
            await server.UploadAsync(admin, folderId, word + ".txt", Encoding.UTF8.GetBytes("x"));
            int readerId = Convert.ToInt32(await server.ExecuteScalarAsync($"SELECT UserIdentityId FROM SignedInUserModel WHERE Token = '{reader}'"));
            await server.WebCoreAsync("WebClient", "SetPermission", admin, ("folderId", folderId.ToString()), ("permTemplate", "0"), ("permission", $"1,{readerId},1,1,0,0,,,,0,0,0\n"));

            foreach ((string token, int count) in new[] { (other, 0), (reader, 1) })
            {
                JsonElement found = await server.WebCoreAsync("WebClient", "GetMapSearchResultList", token, ("mnId", "1"), ("docViewId", "0"), ("searchXml", "filename:" + word), ("searchType", "File"));
                Assert.Equal(count, found.GetProperty("endNum").GetInt32());
                Assert.Equal(count, found.GetProperty("docListInfo").GetProperty("FilesInfo").GetArrayLength());
                foreach (string fun in new[] { "GetHotWordsList", "GetHotWordsList2" })
                {
                    JsonElement suggested = await server.WebCoreAsync("WebClient", fun, token, ("keyword", word), ("type", "0"), ("curFolderId", "1"));
                    Assert.Equal(count == 0 ? "" : word + ".txt", suggested.GetProperty("suggest").GetString());
                }
            }
        }

        private Task<JsonElement> SearchAsync(string token, string query, string startNum)
        {
            return server.WebCoreAsync("WebClient", "GetMapSearchResultList2", token, ("mnId", "1"), ("docViewId", "0"), ("startNum", startNum),
                ("searchXml", query), ("searchType", "File"));
        }
    }
}
