using System;
using System.Linq;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using Xunit;

namespace MelvoZa.Tests
{
    /// <summary>
    /// The WebClient handlers of annotations on file versions, their comments, and the search words and suggestions.
    /// </summary>
    [Collection("server")]
    public class AnnotationTests
    {
        private readonly ServerFixture server;

        public AnnotationTests(ServerFixture server)
        {
            this.server = server;
        }

        [Fact]
        public async Task ASectionIsDrawnMovedListedByPageAndDeletedByItsAuthorOnly()
        {
            string token = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);
            (int fileId, int verId) = await UploadAsync(token);
            JsonElement added = await server.WebCoreAsync("WebClient", "AddAnnotation", token, ("sectionJson", $"{{\"fileId\":{fileId},\"fileVerId\":{verId},\"pageIndex\":1,\"x\":10,\"y\":20}}"));
            int id = added.GetProperty("obj").GetProperty("id").GetInt32();
            await server.WebCoreAsync("WebClient", "AddAnnotation", token, ("sectionJson", $"{{\"fileId\":{fileId},\"fileVerId\":{verId},\"pageIndex\":2}}"));

            await server.WebCoreAsync("WebClient", "EditAnnotationSizeAndLocation", token, ("sectionJson", $"{{\"id\":{id},\"x\":30,\"width\":5}}"));
            JsonElement page = (await ListAsync(token, verId, "1")).GetProperty("obj");
            JsonElement section = Assert.Single(page.EnumerateArray());
            Assert.Equal((30, 20, 5), (section.GetProperty("x").GetInt32(), section.GetProperty("y").GetInt32(), section.GetProperty("width").GetInt32()));
            Assert.Equal(2, (await ListAsync(token, verId, "")).GetProperty("obj").GetArrayLength());

            string other = await server.SignInNewUserAsync();
            Assert.False((await server.WebCoreAsync("WebClient", "DeleteAnnotation", other, ("sectionId", id.ToString()))).GetProperty("obj").GetBoolean());
            Assert.True((await server.WebCoreAsync("WebClient", "DeleteAnnotation", token, ("sectionId", id.ToString()))).GetProperty("obj").GetBoolean());
            Assert.Empty((await ListAsync(token, verId, "1")).GetProperty("obj").EnumerateArray());
        }

        [Fact]
        public async Task AnAnnotationWithContentsIsQueriedByTypeAndAMissingVersionIsRefused()
        {
            string token = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);
            (int fileId, int verId) = await UploadAsync(token);
            JsonElement added = await server.WebCoreAsync("WebClient", "AddOrUpdateAnnotation", token, ("fileId", fileId.ToString()), ("fileVerId", verId.ToString()),
                ("annotationType", "7"), ("annotationDesc", "check the totals"), ("processors", "[{\"UserId\":2,\"UserName\":\"admin\"}]"));
            Assert.Equal(0, added.GetProperty("result").GetInt32());

            JsonElement found = await QueryAsync(token, "GetAnnotations", fileId, verId, "7");
            Assert.Equal(1, found.GetProperty("count").GetInt32());
            JsonElement annotation = found.GetProperty("data")[0];
            Assert.Equal("check the totals", annotation.GetProperty("Contents").GetProperty("AnnotationDesc").GetString());
            Assert.Equal("admin", annotation.GetProperty("Contents").GetProperty("Processors")[0].GetProperty("UserName").GetString());
            Assert.Equal(0, (await QueryAsync(token, "GetAnnotations", fileId, verId, "8")).GetProperty("count").GetInt32());
            int id = annotation.GetProperty("Id").GetInt32();
            Assert.Equal(verId, (await server.WebCoreAsync("WebClient", "GetAnnotationById", token, ("annotationId", id.ToString()))).GetProperty("data").GetProperty("FileVerId").GetInt32());

            Assert.Equal(701, (await server.WebCoreAsync("WebClient", "AddOrUpdateAnnotation", token, ("fileId", fileId.ToString()), ("fileVerId", "987654"))).GetProperty("result").GetInt32());
            Assert.Equal(1, (await server.WebCoreAsync("WebClient", "AddOrUpdateAnnotation", token, ("fileVerId", verId.ToString()))).GetProperty("result").GetInt32());
        }

        [Fact]
        public async Task AnAnnotationsCommentsKeepTheirThreadAndGoWithTheFirst()
        {
            string token = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);
            (int fileId, int verId) = await UploadAsync(token);
            await server.WebCoreAsync("WebClient", "AddOrUpdateAnnotation", token, ("fileId", fileId.ToString()), ("fileVerId", verId.ToString()), ("annotationDesc", "a"));
            int id = (await QueryAsync(token, "GetAnnotations", fileId, verId, "-1")).GetProperty("data")[0].GetProperty("Id").GetInt32();

            int first = (await CommentAsync(token, fileId, verId, id, "why?", "0")).GetProperty("commentId").GetInt32();
            JsonElement reply = await CommentAsync(token, fileId, verId, id, "because", first.ToString());
            JsonElement replyToReply = await CommentAsync(token, fileId, verId, id, "ok", reply.GetProperty("commentId").GetInt32().ToString());
            Assert.Equal(first, replyToReply.GetProperty("parentCommentId").GetInt32());
            Assert.Equal(3, (await server.WebCoreAsync("WebClient", "GetAnnotationCommentListByAnnotationId", token, ("annotationId", id.ToString()))).GetProperty("commentList").GetArrayLength());

            await server.WebCoreAsync("WebClient", "EditAnnotationFirstComment", token, ("annotationId", id.ToString()), ("content", "why so?"));
            JsonElement firstComment = await server.WebCoreAsync("WebClient", "GetAnnotationCommentFirstByAnnotationId", token, ("annotationId", id.ToString()));
            Assert.Equal("why so?", firstComment.GetProperty("comment").GetProperty("Content").GetString());
            Assert.Equal(2, (await server.WebCoreAsync("WebClient", "GetFileCommentsReplies", token, ("commentId", first.ToString()))).GetProperty("data").GetArrayLength());
            JsonElement withComments = await QueryAsync(token, "GetAnnotationsContainFileComments", fileId, verId, "-1");
            Assert.Equal(3, withComments.GetProperty("data")[0].GetProperty("Comments").GetArrayLength());

            JsonElement plain = await server.WebCoreAsync("WebClient", "GetFileComment", token, ("fId", fileId.ToString()), ("entryType", "2"), ("pageNum", "1"), ("pageSize", "10"));
            Assert.Empty(plain.GetProperty("comments").EnumerateArray());
            JsonElement all = await server.WebCoreAsync("WebClient", "GetFileCommentContainsAnnotation", token, ("fId", fileId.ToString()), ("entryType", "2"), ("pageNum", "1"),
                ("pageSize", "10"), ("curVerId", verId.ToString()));
            Assert.Equal(2, Assert.Single(all.GetProperty("comments").EnumerateArray()).GetProperty("Replies").GetArrayLength());

            JsonElement deleted = await server.WebCoreAsync("WebClient", "DelAnnotationComment", token, ("commentId", first.ToString()));
            Assert.Equal((0, id), (deleted.GetProperty("result").GetInt32(), deleted.GetProperty("annotationId").GetInt32()));
            Assert.Equal(0, (await server.WebCoreAsync("WebClient", "GetAnnotationCommentListByAnnotationId", token, ("annotationId", id.ToString()))).GetProperty("commentList").GetArrayLength());
            Assert.Equal(1, (await CommentAsync(token, fileId, verId, 987654, "lost", "0")).GetProperty("result").GetInt32());
        }

        [Fact]
        public async Task TheSearchWordsOfAUserAreListedUntilForgottenAndNamesAreSuggested()
        {
            string token = await server.SignInNewUserAsync();
            string word = "h" + Guid.NewGuid().ToString("N").Substring(0, 10);
            await server.WebCoreAsync("MetaDataManager", "SaveSearchData", token, ("keyWord", word + "alpha"));
            await server.WebCoreAsync("MetaDataManager", "SaveSearchData", token, ("keyWord", word + "alpha"));
            await server.WebCoreAsync("MetaDataManager", "SaveSearchData", token, ("keyWord", "other"));

            JsonElement words = await HotWordsAsync(token, "GetHotWordsList", word.Substring(3), "", "1");
            Assert.Equal($"[{{\"text\":\"{word}alpha\"}}]", words.GetProperty("hwList").GetString());

            string admin = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);
            JsonElement folder = await server.WebCoreAsync("WebClient", "CreateFolder", admin, ("parentFolderId", "1"), ("name", "Suggest " + word));
            int folderId = folder.GetProperty("folder").GetProperty("id").GetInt32();
            await server.UploadAsync(admin, folderId, word + "budget.txt", Encoding.UTF8.GetBytes("a"));
            Assert.Equal(word + "budget.txt", (await HotWordsAsync(admin, "GetHotWordsList", word.Substring(2) + "bud", "0", folderId.ToString())).GetProperty("suggest").GetString());
            Assert.Equal(word + "budget.txt", (await HotWordsAsync(admin, "GetHotWordsList2", word.Substring(2) + "bud", "0", folderId.ToString())).GetProperty("suggest").GetString());

            await server.WebCoreAsync("WebClient", "DelHotWordsList", token);
            Assert.Equal("[]", (await HotWordsAsync(token, "GetHotWordsList", "", "", "1")).GetProperty("hwList").GetString());
        }

        private Task<JsonElement> HotWordsAsync(string token, string fun, string keyword, string type, string folderId)
        {
            return server.WebCoreAsync("WebClient", fun, token, ("keyword", keyword), ("type", type), ("curFolderId", folderId));
        }

        private Task<JsonElement> CommentAsync(string token, int fileId, int verId, int annotationId, string content, string replyTo)
        {
            return server.WebCoreAsync("WebClient", "AddAnnotationComment", token, ("fileId", fileId.ToString()), ("fileVerId", verId.ToString()), ("annotationId", annotationId.ToString()),
                ("content", content), ("anonymous", "false"), ("replyToCommentId", replyTo));
        }

        private Task<JsonElement> ListAsync(string token, int verId, string pageIndex)
        {
            return server.WebCoreAsync("WebClient", "GetAnnotationList", token, ("fileVerId", verId.ToString()), ("pageIndex", pageIndex));
        }

        private Task<JsonElement> QueryAsync(string token, string fun, int fileId, int verId, string type)
        {
            return server.WebCoreAsync("WebClient", fun, token, ("fileId", fileId.ToString()), ("fileVerId", verId.ToString()), ("annotationType", type));
        }

        private async Task<(int, int)> UploadAsync(string token)
        {
            JsonElement file = (await server.UploadAsync(token, 1, Guid.NewGuid().ToString("N") + ".txt", Encoding.UTF8.GetBytes("page"))).GetProperty("files")[0];
            return (file.GetProperty("fileId").GetInt32(), file.GetProperty("fileVerId").GetInt32());
        }
    }
}
