using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using Xunit;

namespace MelvoZa.Tests
{
    /// <summary>
    /// Uploaded files are indexed with the text of a text file, created folders with their record (and their name
    /// for the suggestions), and the folder search and the suggestions find them.
    /// </summary>
    [Collection("server")]
    public class SearchTests
    {
        private readonly ServerFixture server;

        public SearchTests(ServerFixture server)
        {
            this.server = server;
        }

        [Fact]
        public async Task AWordOfOneTextFileFindsOnlyThatFile()
        {
            string token = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);
            string word = "w" + Guid.NewGuid().ToString("N");
            JsonElement first = await server.UploadAsync(token, 1, "first.txt", Encoding.UTF8.GetBytes("the quick brown " + word + " jumps"));
            await server.UploadAsync(token, 1, "second.txt", Encoding.UTF8.GetBytes("lazy dogs sleep, " + word + "s do not"));

            // The query the file search handler builds from its "fileContent" value.
            using var search = new HttpClient();
            HttpResponseMessage response = await search.PostAsync("http://127.0.0.1:19200/file/_search",
                new StringContent("{\"query\":{\"query_string\":{\"query\":\"filecontent:" + word + "\"}}}", Encoding.UTF8, "application/json"));
            JsonElement hits = JsonDocument.Parse(await response.Content.ReadAsStringAsync()).RootElement.GetProperty("hits").GetProperty("hits");

            JsonElement hit = Assert.Single(hits.EnumerateArray());
            Assert.Equal(first.GetProperty("files")[0].GetProperty("fileId").GetInt32(), hit.GetProperty("_source").GetProperty("fileid").GetInt32());
            Assert.Equal("first.txt", hit.GetProperty("_source").GetProperty("filename").GetString());
        }

        [Fact]
        public async Task FolderSearchFindsTheNewFoldersOfAParentCreatedWithinTheDates()
        {
            string token = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);
            int parent = await CreateFolderAsync(token, 1, "Search " + Guid.NewGuid().ToString("N"));
            await CreateFolderAsync(token, parent, "Contracts");
            await CreateFolderAsync(token, parent, "合同");

            JsonElement found = await FolderSearchAsync(token, parent, DateTime.Today.AddDays(-1), DateTime.Today.AddDays(1));
            Assert.Equal(2, found.GetProperty("totalCount").GetInt32());
            Assert.Equal(new[] { "Contracts", "合同" }, found.GetProperty("folderOptCountList").EnumerateArray().Select(f => f.GetProperty("folderName").GetString()).OrderBy(n => n, StringComparer.Ordinal));

            JsonElement before = await FolderSearchAsync(token, parent, new DateTime(2000, 1, 1), new DateTime(2001, 1, 1));
            Assert.Equal(0, before.GetProperty("totalCount").GetInt32());
        }

        [Fact]
        public async Task TheFolderNameSuggestionsNameTheFoldersBelowTheCurrentOne()
        {
            string token = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);
            int parent = await CreateFolderAsync(token, 1, "Suggest " + Guid.NewGuid().ToString("N"));
            string word = "f" + Guid.NewGuid().ToString("N");
            await CreateFolderAsync(token, parent, word + " plans");
            await CreateFolderAsync(token, parent, word + " budget");

            JsonElement found = await PostAsync(("module", "WebClient"), ("fun", "GetHotWordsList"), ("token", token), ("keyword", word), ("type", "4"), ("curFolderId", parent.ToString()));
            Assert.Equal(new[] { word + " budget", word + " plans" }, found.GetProperty("suggest").GetString().Split('|').OrderBy(n => n, StringComparer.Ordinal));

            JsonElement any = await PostAsync(("module", "WebClient"), ("fun", "GetHotWordsList"), ("token", token), ("keyword", "*"), ("type", "4"), ("curFolderId", parent.ToString()));
            Assert.Equal(0, any.GetProperty("result").GetInt32());
            Assert.False(any.TryGetProperty("suggest", out _));
        }

        private async Task<JsonElement> FolderSearchAsync(string token, int parent, DateTime start, DateTime end)
        {
            return await PostAsync(("module", "FolderOperationManager"), ("fun", "SearchFolderList2"), ("token", token), ("folderId", parent.ToString()),
                ("folderExpandSeries", "1"), ("sortDesc", "false"), ("startDate", start.ToString("yyyy-MM-dd")), ("endDate", end.ToString("yyyy-MM-dd")));
        }

        private async Task<int> CreateFolderAsync(string token, int parentFolderId, string name)
        {
            JsonElement created = await PostAsync(("module", "WebClient"), ("fun", "CreateFolder"), ("token", token), ("parentFolderId", parentFolderId.ToString()), ("name", name));
            return created.GetProperty("folder").GetProperty("id").GetInt32();
        }

        private async Task<JsonElement> PostAsync(params (string Key, string Value)[] values)
        {
            HttpResponseMessage response = await server.Client.PostAsync("/WebCore", new FormUrlEncodedContent(values.Select(v => new KeyValuePair<string, string>(v.Key, v.Value))));
            return JsonDocument.Parse(await response.Content.ReadAsStringAsync()).RootElement;
        }
    }
}
