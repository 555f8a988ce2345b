using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text.Json;
using System.Threading.Tasks;
using Xunit;

namespace MelvoZa.Tests
{
    /// <summary>
    /// The sensitive-word entries: added, refused when a word repeats, listed, edited and deleted.
    /// </summary>
    [Collection("server")]
    public class SensitiveWordTests
    {
        private readonly ServerFixture server;

        public SensitiveWordTests(ServerFixture server)
        {
            this.server = server;
        }

        [Fact]
        public async Task WordsAreAddedListedEditedAndDeletedAndARepeatedWordIsRefused()
        {
            string token = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);
            string first = "s" + Guid.NewGuid().ToString("N"), second = "t" + Guid.NewGuid().ToString("N");
            Assert.Equal(0, (await CallAsync(token, "AddKeyword", ("keywordStr", first + ",绝密"), ("matchFileContent", "true"))).GetProperty("result").GetInt32());
            Assert.Equal(0, (await CallAsync(token, "AddKeyword", ("keywordStr", second), ("matchFileName", "true"))).GetProperty("result").GetInt32());

            Assert.Equal("sameWord", (await CallAsync(token, "AddKeyword", ("keywordStr", "x,y,x"))).GetProperty("code").GetString());
            Assert.Equal("sameWordWithAdded", (await CallAsync(token, "AddKeyword", ("keywordStr", "z," + second))).GetProperty("code").GetString());

            JsonElement added = (await ListAsync(token)).Single(w => w.GetProperty("keywordStr").GetString() == second);
            Assert.True(added.GetProperty("matchFileName").GetBoolean());
            Assert.False(added.GetProperty("matchFileContent").GetBoolean());
            string id = added.GetProperty("autoId").GetInt32().ToString();
            // An entry keeps its own words when edited; another entry's word is refused.
            Assert.Equal(0, (await CallAsync(token, "EditKeyword", ("autoId", id), ("keywordStr", second + ",draft"))).GetProperty("result").GetInt32());
            Assert.Equal("sameWordWithAdded", (await CallAsync(token, "EditKeyword", ("autoId", id), ("keywordStr", first))).GetProperty("code").GetString());

            Assert.Equal(0, (await CallAsync(token, "DeleteKeyword", ("id", id))).GetProperty("result").GetInt32());
            string[] left = (await ListAsync(token)).Select(w => w.GetProperty("keywordStr").GetString()).ToArray();
            Assert.Contains(first + ",绝密", left);
            Assert.DoesNotContain(left, w => w.Contains(second));
        }

        private async Task<IEnumerable<JsonElement>> ListAsync(string token)
        {
            return (await CallAsync(token, "GetKeywordList")).GetProperty("list").EnumerateArray();
        }

        private async Task<JsonElement> CallAsync(string token, string fun, params (string Key, string Value)[] values)
        {
            var form = values.Concat(new[] { ("module", "SensitiveWordFilterManager"), ("fun", fun), ("token", token) });
            HttpResponseMessage response = await server.Client.PostAsync("/WebCore", new FormUrlEncodedContent(form.Select(v => new KeyValuePair<string, string>(v.Item1, v.Item2))));
            return JsonDocument.Parse(await response.Content.ReadAsStringAsync()).RootElement;
        }
    }
}
