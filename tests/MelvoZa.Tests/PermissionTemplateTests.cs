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
    /// The WebClient handlers of permission templates and their members, the clauses of a search and its facets.
    /// </summary>
    [Collection("server")]
    public class PermissionTemplateTests
    {
        private readonly ServerFixture server;

        public PermissionTemplateTests(ServerFixture server)
        {
            this.server = server;
        }

        [Fact]
        public async Task ATemplateOfAFolderIsNamedOnceGivenMembersRenamedAndDeleted()
        {
            string token = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);
            int folderId = (await server.WebCoreAsync("WebClient", "CreateFolder", token, ("parentFolderId", "1"), ("name", "Templates " + Guid.NewGuid().ToString("N")))).GetProperty("folder").GetProperty("id").GetInt32();
            int adminId = Convert.ToInt32(await server.ExecuteScalarAsync("SELECT IdentityId FROM UserModel WHERE Account = 'admin'"));
            Assert.Equal(0, (await PostAsync(token, "AddPermissionTemplate", folderId, ("templateName", "Readers"), ("typeValue", "1"))).GetProperty("result").GetInt32());
            Assert.Equal(806, (await PostAsync(token, "AddPermissionTemplate", folderId, ("templateName", "Readers"), ("typeValue", "1"))).GetProperty("result").GetInt32());
            JsonElement template = Assert.Single((await PostAsync(token, "GetPermTemplateAll", folderId)).GetProperty("dtPermTemplateAll").EnumerateArray());
            int templateId = template.GetProperty("template_id").GetInt32();

            Assert.Equal(0, (await SaveMemberAsync(token, templateId, adminId, "1", "3")).GetProperty("result").GetInt32());
            Assert.Equal(3, (await MembersAsync(token, templateId)).GetProperty("permFiles").GetInt32());
            await SaveMemberAsync(token, templateId, adminId, "0", "7");
            JsonElement member = await MembersAsync(token, templateId);
            Assert.Equal((7, "admin"), (member.GetProperty("permFiles").GetInt32(), member.GetProperty("memberName").GetString()));
            Assert.Equal(0, (await PostAsync(token, "DeleteTemplatePermissionPerm", folderId, ("strInfo", $"{adminId},{templateId},1\n"))).GetProperty("result").GetInt32());
            JsonElement none = await PostAsync(token, "GetPermTemplateByTemplateId", folderId, ("templateId", templateId.ToString()));
            Assert.True(!none.TryGetProperty("dtPermTemplate", out JsonElement left) || left.GetArrayLength() == 0);

            await PostAsync(token, "UpdatePermissionTemplate", folderId, ("str", $"{templateId},Editors,1\n"));
            JsonElement assignable = await PostAsync(token, "GetPermTemplateListCanAssign", 0, ("folderId", folderId.ToString()));
            Assert.Contains(assignable.GetProperty("templatePermission").EnumerateArray(), t => t.GetProperty("template_name").GetString() == "Editors");
            await PostAsync(token, "DeletePermissionTemplate", folderId, ("str", $"{templateId},1\n"));
            Assert.Equal(1, (await PostAsync(token, "GetPermTemplateAll", folderId)).GetProperty("result").GetInt32());

            JsonElement all = await PostAsync(token, "SetTemplatePermissionAll", folderId, ("strTemplatePermission", $"Writers,{folderId},1"), ("strTemplatePermissionPerm", $"{adminId},0,1,,,3,1,0\n"));
            JsonElement written = await MembersAsync(token, all.GetProperty("templateId").GetInt32());
            Assert.Equal((3, 1), (written.GetProperty("permFiles").GetInt32(), written.GetProperty("permFolders").GetInt32()));
        }

        [Fact]
        public async Task ASearchIsSplitIntoClausesAndItsHitsCountedByExtension()
        {
            string token = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);
            JsonElement clauses = await server.WebCoreAsync("WebClient", "GetSearchClause", token, ("searchString", "budget AND filename:plan -\"old draft\""), ("searchType", "File"));
            Assert.Equal(3, clauses.GetProperty("result").GetInt32());
            Assert.Equal(new[] { "SHOULD filename budget", "MUST filename plan", "MUST_NOT filename old draft" },
                clauses.GetProperty("searchClause").EnumerateArray().Select(c => $"{c.GetProperty("occur")} {c.GetProperty("field")} {c.GetProperty("text")}"));

            string word = "f" + Guid.NewGuid().ToString("N");
            await server.UploadAsync(token, 1, word + "1.txt", Encoding.UTF8.GetBytes("a"));
            await server.UploadAsync(token, 1, word + "2.txt", Encoding.UTF8.GetBytes("b"));
            await server.UploadAsync(token, 1, word + "3.csv", Encoding.UTF8.GetBytes("c"));
            string search = "{\"size\":0,\"query\":{\"query_string\":{\"query\":\"filename:" + word + "*\"}},\"aggs\":{\"fileextname\":{\"terms\":{\"field\":\"fileextname\"}}}}";
            JsonElement facets = (await server.WebCoreAsync("WebClient", "GetFileFacetSearch", token, ("searchXml", search), ("facetType", "2"), ("facetLength", "2"))).GetProperty("facetList");
            Assert.Equal(new[] { ".csv 1", ".txt 2" }, facets.GetProperty("fileextname").EnumerateArray().Select(f => $"{f.GetProperty("Name")} {f.GetProperty("Count")}").OrderBy(n => n, StringComparer.Ordinal));
            Assert.Empty(facets.GetProperty("facetfilepath").EnumerateArray());
        }

        private async Task<JsonElement> MembersAsync(string token, int templateId)
        {
            return Assert.Single((await PostAsync(token, "GetPermTemplateByTemplateId", 0, ("templateId", templateId.ToString()))).GetProperty("dtPermTemplate").EnumerateArray());
        }

        private Task<JsonElement> SaveMemberAsync(string token, int templateId, int memberId, string isNew, string permFiles)
        {
            return PostAsync(token, "SavePermissionTemplatePerm", 0, ("str", $"{templateId},{memberId},0,1,,,{isNew},{permFiles},0,0,0,0\n"));
        }

        /// <summary>
        /// Posts to the dispatcher with the folder id in the query, where the template handlers read it.
        /// </summary>
        private async Task<JsonElement> PostAsync(string token, string fun, int folderId, params (string Name, string Value)[] fields)
        {
            var form = new Dictionary<string, string> { { "module", "WebClient" }, { "fun", fun }, { "token", token } };
            foreach (var field in fields)
            {
                form[field.Name] = field.Value;
            }
            HttpResponseMessage response = await server.Client.PostAsync("/WebCore?folderId=" + folderId, new FormUrlEncodedContent(form));
            return JsonDocument.Parse(await response.Content.ReadAsStringAsync()).RootElement;
        }
    }
}
