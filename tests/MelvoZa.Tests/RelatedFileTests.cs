using System;
using System.Linq;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using Xunit;

namespace MelvoZa.Tests
{
    /// <summary>
    /// A file's related files and relation rules, and the administrator's list of checked-out files.
    /// </summary>
    [Collection("server")]
    public class RelatedFileTests
    {
        private readonly ServerFixture server;

        public RelatedFileTests(ServerFixture server)
        {
            this.server = server;
        }

        private async Task<int> UploadAsync(string token, string name)
        {
            JsonElement uploaded = await server.UploadAsync(token, 1, $"{name}{Guid.NewGuid():N}.txt", Encoding.UTF8.GetBytes(name));
            return uploaded.GetProperty("files")[0].GetProperty("fileId").GetInt32();
        }

        private Task<JsonElement> WebClientAsync(string token, string fun, params (string, string)[] fields)
        {
            return server.WebCoreAsync("WebClient", fun, token, fields);
        }

        private async Task<int[]> RelatedAsync(string token, int fileId, int other)
        {
            JsonElement found = await WebClientAsync(token, "GetRelationFileByFileIds", ("fileIds", $"{fileId},{other}"));
            return found.GetProperty("fileList").EnumerateArray().Select(f => f.GetProperty("fileId").GetInt32()).ToArray();
        }

        [Fact]
        public async Task FileIsRelatedThenTheRelationIsRemoved()
        {
            string token = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);
            int master = await UploadAsync(token, "master");
            int related = await UploadAsync(token, "related");

            JsonElement created = await WebClientAsync(token, "CreateRelationFile", ("fileId", master.ToString()), ("relatedFileIds", related.ToString()));
            int[] afterCreate = await RelatedAsync(token, master, related);
            JsonElement exists = await WebClientAsync(token, "IsExistRelation", ("fileIds", $"{master},{related}"));
            await WebClientAsync(token, "DeleteRelationFile", ("fileId", master.ToString()), ("relatedFileId", related.ToString()));

            Assert.Equal(0, created.GetProperty("result").GetInt32());
            Assert.Equal(new[] { related }, afterCreate);
            Assert.Equal(("true", master), (exists.GetProperty("result").GetString(), exists.GetProperty("file").GetProperty("id").GetInt32()));
            Assert.Empty(await RelatedAsync(token, master, related));
            Assert.Equal("false", (await WebClientAsync(token, "IsExistRelation", ("fileIds", $"{master},{related}"))).GetProperty("result").GetString());
        }

        [Fact]
        public async Task RelationToAMissingFileIsRefused()
        {
            string token = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);
            int master = await UploadAsync(token, "lonely");

            JsonElement toMissing = await WebClientAsync(token, "CreateRelationFile", ("fileId", master.ToString()), ("relatedFileIds", "99999"));
            JsonElement fromMissing = await WebClientAsync(token, "CreateRelationFile", ("fileId", "99999"), ("relatedFileIds", master.ToString()));

            Assert.Equal(2, toMissing.GetProperty("result").GetInt32());
            Assert.NotEqual(0, fromMissing.GetProperty("result").GetInt32());
        }

        [Fact]
        public async Task RuleOfATypeIsReplacedThenDeleted()
        {
            string token = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);
            int fileId = await UploadAsync(token, "ruled");

            await WebClientAsync(token, "SaveFileRelationRule", ("fileId", fileId.ToString()), ("ruleType", "1"), ("ruleContent", "budget"));
            await WebClientAsync(token, "SaveFileRelationRule", ("fileId", fileId.ToString()), ("ruleType", "1"), ("ruleContent", "report"));
            JsonElement rules = await WebClientAsync(token, "GetFileRelationRule", ("fileId", fileId.ToString()));
            await WebClientAsync(token, "DeleteFileRelationRule", ("fileId", fileId.ToString()));
            JsonElement after = await WebClientAsync(token, "GetFileRelationRule", ("fileId", fileId.ToString()));

            Assert.Equal(new[] { "report" }, rules.GetProperty("fileRelateRule").EnumerateArray().Select(r => r.GetProperty("ruleContent").GetString()));
            Assert.Equal(0, after.GetProperty("fileRelateRule").GetArrayLength());
        }

        [Fact]
        public async Task CheckedOutFileIsInTheAdministratorsListByName()
        {
            string token = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);
            int fileId = await UploadAsync(token, "locked");
            await server.WebCoreAsync("VersionManager", "CheckOutFile", token, ("fileId", fileId.ToString()));

            JsonElement found = await WebClientAsync(token, "GetAllAdminCheckoutFileByQuery", ("pageNum", "1"), ("pageSize", "10"), ("fileName", "locked"), ("sortDesc", "false"));

            Assert.Contains(fileId, found.GetProperty("files").EnumerateArray().Select(f => f.GetProperty("id").GetInt32()));
        }
    

        [Fact]
        public async Task FileIsAttachedNamedAndDetachedButNotToItself()
        {
            string token = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);
            int master = await UploadAsync(token, "drawing");
            int attached = await UploadAsync(token, "sheet");
            string where = $"from DmsFileAttach where FileId = {master} and AttachFileId = {attached}";

            JsonElement created = await WebClientAsync(token, "CreateAttachFile", ("fileId", master.ToString()), ("attachFileId", attached.ToString()), ("attachType", "1"));
            JsonElement itself = await WebClientAsync(token, "CreateAttachFile", ("fileId", master.ToString()), ("attachFileId", master.ToString()), ("attachType", "1"));
            await WebClientAsync(token, "UpdateAttachByFileId", ("attachFileId", attached.ToString()), ("AttachTypeEn", "Sheet"));
            object named = await server.ExecuteScalarAsync("select AttachTypeEn " + where);
            await WebClientAsync(token, "DeleteAttachFile", ("fileId", master.ToString()), ("attachFileId", attached.ToString()));

            Assert.Equal(0, created.GetProperty("result").GetInt32());
            Assert.Equal(2, itself.GetProperty("result").GetInt32());
            Assert.Equal("Sheet", named);
            Assert.Equal(0L, Convert.ToInt64(await server.ExecuteScalarAsync("select count(*) " + where)));
        }
    

        [Fact]
        public async Task TwoVersionsOfATextFileAreComparedButNotThoseOfAnotherKind()
        {
            string token = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);
            int fileId = await UploadAsync(token, "line one");
            var body = new System.Net.Http.ByteArrayContent(Encoding.UTF8.GetBytes("line two"));
            body.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue("application/octet-stream");
            await server.Client.PostAsync($"/upload/tempfile?token={token}&fileId={fileId}", body);
            JsonElement[] versions = (await server.WebCoreAsync("VersionManager", "GetAllFileVersion", token, ("fileId", fileId.ToString()))).GetProperty("fileVersion").EnumerateArray().ToArray();

            JsonElement compared = await WebClientAsync(token, "FileVersionCompare", ("firstFileVersionId", versions[1].GetProperty("fileVerId").GetInt32().ToString()), ("secdFileVersionId", versions[0].GetProperty("fileVerId").GetInt32().ToString()));

            Assert.Equal(("line one", "line two"), (compared.GetProperty("firstText").GetString(), compared.GetProperty("secdText").GetString()));
            Assert.Equal(0, (await WebClientAsync(token, "FileVersionCompareTypeCheck", ("fileName", "notes.TXT"))).GetProperty("result").GetInt32());
            Assert.Equal(1, (await WebClientAsync(token, "FileVersionCompareTypeCheck", ("fileName", "movie.mp4"))).GetProperty("result").GetInt32());
        }
    

        [Fact]
        public async Task TagsAreSetListedAndDeletedButNotPastTheLimit()
        {
            string token = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);
            int fileId = await UploadAsync(token, "tagged");

            JsonElement set = await WebClientAsync(token, "SetFileTags", ("fileId", fileId.ToString()), ("insertData", "red, blue,red"), ("deleteData", ""));
            JsonElement[] tags = (await WebClientAsync(token, "GetFileTags", ("fileId", fileId.ToString()))).GetProperty("tags").EnumerateArray().ToArray();
            await WebClientAsync(token, "DeleteFileTags", ("fileId", fileId.ToString()), ("tagsId", tags[0].GetProperty("TagId").GetString()));
            object limit = await server.ExecuteScalarAsync("select CfgValue from DmsInstanceCfg where CfgName = 'fileTagsLimit'");
            string names = string.Join(",", Enumerable.Range(0, limit == null ? 5 : Convert.ToInt32(limit)).Select(i => "t" + i));
            JsonElement tooMany = await WebClientAsync(token, "SetFileTags", ("fileId", fileId.ToString()), ("insertData", names), ("deleteData", ""));
            JsonElement after = await WebClientAsync(token, "GetFileTags", ("fileId", fileId.ToString()));

            Assert.Equal(0, set.GetProperty("result").GetInt32());
            Assert.Equal(new[] { "red", "blue" }, tags.Select(t => t.GetProperty("TagName").GetString()));
            Assert.True(tooMany.GetProperty("outlimit").GetBoolean());
            Assert.Equal(new[] { "blue" }, after.GetProperty("tags").EnumerateArray().Select(t => t.GetProperty("TagName").GetString()));
            Assert.Equal(5401, (await WebClientAsync(token, "SetFileTags", ("fileId", "999999"), ("insertData", "x"), ("deleteData", ""))).GetProperty("result").GetInt32());
        }

        [Fact]
        public async Task CheckedOutFileIsPendingCheckInAndAnAttachmentIsListed()
        {
            string token = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);
            int fileId = await UploadAsync(token, "pending");
            int attached = await UploadAsync(token, "appendix");
            await server.WebCoreAsync("VersionManager", "CheckOutFile", token, ("fileId", fileId.ToString()));
            await WebClientAsync(token, "CreateAttachFile", ("fileId", fileId.ToString()), ("attachFileId", attached.ToString()), ("attachType", "1"));

            JsonElement pending = await WebClientAsync(token, "GetPendingCheckinFiles", ("sortField", "name"), ("sortDesc", "false"));
            JsonElement attachments = await WebClientAsync(token, "GetAttachFile", ("fileId", fileId.ToString()), ("currentPage", "1"), ("pageSize", "10"));

            Assert.Contains(fileId, pending.GetProperty("files").EnumerateArray().Select(f => f.GetProperty("id").GetInt32()));
            Assert.Equal(attached, attachments.GetProperty("attachFile")[0].GetProperty("id").GetInt32());
        }
    }
}
