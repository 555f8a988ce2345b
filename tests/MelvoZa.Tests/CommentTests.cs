using System;
using System.Linq;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using Xunit;

namespace MelvoZa.Tests
{
    /// <summary>
    /// The WebClient handlers of comments and grades on files and folders, a file's offline permissions, a
    /// folder's version strategy and the mobile search list.
    /// </summary>
    [Collection("server")]
    public class CommentTests
    {
        private readonly ServerFixture server;

        public CommentTests(ServerFixture server)
        {
            this.server = server;
        }

        [Fact]
        public async Task AFileCommentIsRepliedToListedAndDeletedWithItsRepliesOnlyByItsAuthor()
        {
            string token = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);
            int fileId = await UploadAsync(token, "commented.txt");

            JsonElement added = await server.WebCoreAsync("WebClient", "AddFileComment", token, ("fId", fileId.ToString()), ("entryType", "2"), ("commentContent", "<b>good</b>"), ("anonymous", "false"));
            Assert.Equal(0, added.GetProperty("result").GetInt32());
            int commentId = added.GetProperty("commentId").GetInt32();
            JsonElement reply = await server.WebCoreAsync("WebClient", "AddFileCommentReply", token, ("entryId", fileId.ToString()), ("entryType", "2"), ("commentContent", "agreed"),
                ("anonymous", "true"), ("commentParentId", commentId.ToString()));
            Assert.Equal(0, reply.GetProperty("result").GetInt32());

            JsonElement comments = (await ListAsync(token, fileId)).GetProperty("comments");
            JsonElement comment = Assert.Single(comments.EnumerateArray());
            Assert.Equal("&lt;b&gt;good&lt;/b&gt;", comment.GetProperty("Content").GetString());
            Assert.Equal("admin", comment.GetProperty("CreatorName").GetString());
            JsonElement answer = Assert.Single(comment.GetProperty("Replies").EnumerateArray());
            Assert.Equal("", answer.GetProperty("CreatorName").GetString());

            string other = await server.SignInNewUserAsync();
            Assert.Equal(5, (await DeleteAsync(other, commentId)).GetProperty("result").GetInt32());
            Assert.Equal(0, (await DeleteAsync(token, commentId)).GetProperty("result").GetInt32());
            Assert.Empty((await ListAsync(token, fileId)).GetProperty("comments").EnumerateArray());
            Assert.Equal(0, (await ListAsync(token, fileId)).GetProperty("totalPageNum").GetInt32());
        }

        [Fact]
        public async Task AFolderCommentIsAddedAndACommentOnAMissingFileOrAnEmptyOneIsRefused()
        {
            string token = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);
            int folderId = await FolderAsync(token);
            JsonElement added = await server.WebCoreAsync("WebClient", "AddFileComment", token, ("fId", folderId.ToString()), ("entryType", "1"), ("commentContent", "tidy"), ("anonymous", "false"));
            Assert.Equal(0, added.GetProperty("result").GetInt32());
            Assert.Equal(0, (await server.WebCoreAsync("WebClient", "DelFileComment", token, ("commentId", added.GetProperty("commentId").GetInt32().ToString()), ("entryType", "1"))).GetProperty("result").GetInt32());

            JsonElement missing = await server.WebCoreAsync("WebClient", "AddFileComment", token, ("fId", "987654"), ("entryType", "2"), ("commentContent", "x"), ("anonymous", "false"));
            Assert.Equal(701, missing.GetProperty("result").GetInt32());
            Assert.Equal(-1, missing.GetProperty("commentId").GetInt32());
            JsonElement empty = await server.WebCoreAsync("WebClient", "AddFileComment", token, ("fId", folderId.ToString()), ("entryType", "1"), ("commentContent", " "), ("anonymous", "false"));
            Assert.Equal(2, empty.GetProperty("result").GetInt32());
        }

        [Fact]
        public async Task AUserGradesAFileOnceAndTheSumAndCountFollow()
        {
            string token = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);
            int fileId = await UploadAsync(token, "graded.txt");
            Assert.True((await GradeCallAsync(token, "IsCanCommentFileGrade", fileId)).GetProperty("canSetGrade").GetBoolean());

            JsonElement graded = await GradeCallAsync(token, "CommentFileGrade", fileId, ("grade", "4"));
            Assert.Equal((0, 4, 1), (graded.GetProperty("result").GetInt32(), graded.GetProperty("gradeSum").GetInt32(), graded.GetProperty("gradeCount").GetInt32()));
            JsonElement again = await GradeCallAsync(token, "CommentFileGrade", fileId, ("grade", "1"));
            Assert.Equal((1, 4, 1), (again.GetProperty("result").GetInt32(), again.GetProperty("gradeSum").GetInt32(), again.GetProperty("gradeCount").GetInt32()));
            Assert.False((await GradeCallAsync(token, "IsCanCommentFileGrade", fileId)).GetProperty("canSetGrade").GetBoolean());

            string other = await server.SignInNewUserAsync();
            await GradeCallAsync(other, "CommentFileGrade", fileId, ("grade", "2"));
            Assert.Equal(6, (await GradeCallAsync(token, "GetFileGradeCase", fileId)).GetProperty("gradeSum").GetInt32());
            Assert.False((await GradeCallAsync(token, "GetFileGradeCase", 987654)).TryGetProperty("result", out _));
        }

        [Fact]
        public async Task AFileKeptOfflineListsItsOfflinePermissionsUntilItIsNoLongerKept()
        {
            string token = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);
            int fileId = await UploadAsync(token, "offline.txt");
            int adminId = Convert.ToInt32(await server.ExecuteScalarAsync("SELECT IdentityId FROM UserModel WHERE Account = 'admin'"));

            JsonElement set = await server.WebCoreAsync("WebClient", "SetFileOfflinePermission", token, ("fileId", fileId.ToString()), ("offlinePerm", "true"),
                ("permData", $"new,1,{adminId},1,3,,,1:5;2:3\n"));
            Assert.Equal(0, set.GetProperty("result").GetInt32());
            JsonElement perms = await server.WebCoreAsync("WebClient", "GetFileOfflinePermission", token, ("fileId", fileId.ToString()));
            Assert.True(perms.GetProperty("fileOfflinePerm").GetBoolean());
            JsonElement perm = Assert.Single(perms.GetProperty("offlinePerm").EnumerateArray());
            Assert.Equal((adminId, "5", "3"), (perm.GetProperty("memberId").GetInt32(), perm.GetProperty("permReadNum").GetString(), perm.GetProperty("permPrintNum").GetString()));

            await server.WebCoreAsync("WebClient", "SetFileOfflinePermission", token, ("fileId", fileId.ToString()), ("offlinePerm", "false"));
            Assert.False((await server.WebCoreAsync("WebClient", "GetFileOfflinePermission", token, ("fileId", fileId.ToString()))).GetProperty("fileOfflinePerm").GetBoolean());
            Assert.False((await server.WebCoreAsync("WebClient", "SetFileOfflinePermission", token, ("fileId", fileId.ToString()), ("offlinePerm", "maybe"))).TryGetProperty("result", out _));
        }

        [Fact]
        public async Task AFolderAnswersItsVersionStrategyAndAMissingFolderAnswers801()
        {
            string token = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);
            int folderId = await FolderAsync(token);
            JsonElement strategy = await server.WebCoreAsync("WebClient", "GetFolderPropertyVerStrategy", token, ("folderId", folderId.ToString()));
            Assert.Equal(0, strategy.GetProperty("result").GetInt32());
            Assert.Equal(folderId, strategy.GetProperty("verStrategy").GetProperty("FolderId").GetInt32());
            Assert.Equal(801, (await server.WebCoreAsync("WebClient", "GetFolderPropertyVerStrategy", token, ("folderId", "987654"))).GetProperty("result").GetInt32());
            Assert.Equal(801, (await server.WebCoreAsync("WebClient", "GetFolderPropertyVerStrategy", token)).GetProperty("result").GetInt32());
        }

        [Fact]
        public async Task TheMobileSearchFindsAFileByItsNameBelowTheFolder()
        {
            string token = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);
            int folderId = await FolderAsync(token);
            string word = "m" + Guid.NewGuid().ToString("N");
            await server.UploadAsync(token, folderId, word + ".txt", Encoding.UTF8.GetBytes("a"));
            await server.UploadAsync(token, 1, word + " outside.txt", Encoding.UTF8.GetBytes("b"));

            JsonElement found = await server.WebCoreAsync("WebClient", "GetMapSearchResultListByMobile", token, ("docViewId", "0"), ("curFolderId", folderId.ToString()),
                ("searchContent", word), ("searchField", "filename"), ("pageSize", "5"));
            Assert.Equal(1, found.GetProperty("endNum").GetInt32());
            Assert.Equal(word + ".txt", Assert.Single(found.GetProperty("docListInfo").GetProperty("FilesInfo").EnumerateArray()).GetProperty("name").GetString());
        }

        [Fact]
        public async Task AFileWithCodeRulesIsListedAmongTheFileTemplates()
        {
            string token = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);
            int fileId = await UploadAsync(token, "template.docx");
            await server.WebCoreAsync("FileManager", "SetFileTemplateCodeGenRules", token, ("fileId", fileId.ToString()), ("tempCodeGenRules", "[{\"part\":\"DOC-\"}]"));
            JsonElement templates = await server.WebCoreAsync("WebClient", "GetFileTemplateList", token);
            Assert.Equal(0, templates.GetProperty("result").GetInt32());
            Assert.Contains(templates.GetProperty("fileTemplate").EnumerateArray(), t => t.GetProperty("TemplateName").GetString().EndsWith("template.docx"));
        }

        [Fact]
        public async Task TheAdministratorIsCheckedAsAdministrator()
        {
            string token = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);
            Assert.True((await server.WebCoreAsync("WebClient", "CheckedUserADMIN", token)).GetProperty("checkeduser").GetBoolean());
            Assert.False((await server.WebCoreAsync("WebClient", "CheckedUserADMIN", await server.SignInNewUserAsync())).GetProperty("checkeduser").GetBoolean());
        }

        private async Task<int> UploadAsync(string token, string name)
        {
            return (await server.UploadAsync(token, 1, Guid.NewGuid().ToString("N") + name, Encoding.UTF8.GetBytes("text"))).GetProperty("files")[0].GetProperty("fileId").GetInt32();
        }

        private async Task<int> FolderAsync(string token)
        {
            JsonElement created = await server.WebCoreAsync("WebClient", "CreateFolder", token, ("parentFolderId", "1"), ("name", "Comments " + Guid.NewGuid().ToString("N")));
            return created.GetProperty("folder").GetProperty("id").GetInt32();
        }

        private Task<JsonElement> ListAsync(string token, int fileId)
        {
            return server.WebCoreAsync("WebClient", "GetFileComment", token, ("fId", fileId.ToString()), ("entryType", "2"), ("pageNum", "1"), ("pageSize", "10"));
        }

        private Task<JsonElement> DeleteAsync(string token, int commentId)
        {
            return server.WebCoreAsync("WebClient", "DelFileComment", token, ("commentId", commentId.ToString()), ("entryType", "2"));
        }

        private Task<JsonElement> GradeCallAsync(string token, string fun, int fileId, params (string, string)[] fields)
        {
            return server.WebCoreAsync("WebClient", fun, token, new[] { ("fId", fileId.ToString()), ("entryType", "2") }.Concat(fields).ToArray());
        }
    }
}
