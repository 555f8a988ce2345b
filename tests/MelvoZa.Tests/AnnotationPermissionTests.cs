using System.Net.Http;
using System.Text.Json;
using System.Threading.Tasks;
using Xunit;

namespace MelvoZa.Tests
{
    /// <summary>
    /// The Office add-in packages the server hands out, and the annotation and comment permissions the annotation service asks for (gmp/...), read from the incident it
    /// sends ("switch,may add,first-last id,may delete", annotations before "$", comments after).
    /// </summary>
    [Collection("server")]
    public class AnnotationPermissionTests
    {
        private readonly ServerFixture server;

        public AnnotationPermissionTests(ServerFixture server)
        {
            this.server = server;
        }

        [Fact]
        public async Task IncidentGivesTheAnnotationsAndCommentsOfItsIdRange()
        {
            JsonElement annotations = await GetAsync("/gmp/annotation/permission?fileId=1&fileVerId=1&userId=a&incident=1,1,3-5,0$1,0,7-7,1");
            JsonElement comments = await GetAsync("/gmp/comment/permission?fileId=1&fileVerId=1&userId=a&annotationId=3&incident=1,1,3-5,0$1,0,7-7,1");

            Assert.Equal(200, annotations.GetProperty("code").GetInt32());
            Assert.True(annotations.GetProperty("data").GetProperty("annotate").GetBoolean());
            Assert.Equal(3, annotations.GetProperty("data").GetProperty("annotations").GetArrayLength());
            Assert.False(annotations.GetProperty("data").GetProperty("annotations")[0].GetProperty("deletable").GetBoolean());
            Assert.False(comments.GetProperty("data").GetProperty("comment").GetBoolean());
            Assert.Equal(7, comments.GetProperty("data").GetProperty("comments")[0].GetProperty("id").GetInt32());
        }

        [Fact]
        public async Task MalformedOrSwitchedOffIncidentIsRefused()
        {
            JsonElement noRange = await GetAsync("/gmp/annotation/permission?fileId=1&fileVerId=1&userId=a&incident=1,1,35,0");
            JsonElement off = await GetAsync("/gmp/annotation/permission?fileId=1&fileVerId=1&userId=a&incident=0,1,3-5,0");
            JsonElement noComments = await GetAsync("/gmp/comment/permission?fileId=1&fileVerId=1&userId=a&annotationId=3&incident=1,1,3-5,0");

            Assert.Equal(400, noRange.GetProperty("code").GetInt32());
            Assert.Equal(400, off.GetProperty("code").GetInt32());
            Assert.Equal(400, noComments.GetProperty("code").GetInt32());
        }

        [Fact]
        public async Task RangeUpToTheLargestIdEndsAndOneTooWideIsRefused()
        {
            JsonElement annotations = await GetAsync("/gmp/annotation/permission?fileId=1&fileVerId=1&userId=a&incident=1,1,2147483647-2147483647,0");
            JsonElement comments = await GetAsync("/gmp/comment/permission?fileId=1&fileVerId=1&userId=a&annotationId=3&incident=0$1,1,2147483647-2147483647,0");
            JsonElement wide = await GetAsync("/gmp/annotation/permission?fileId=1&fileVerId=1&userId=a&incident=1,1,0-2147483647,0");

            Assert.Equal(1, annotations.GetProperty("data").GetProperty("annotations").GetArrayLength());
            Assert.Equal(int.MaxValue, annotations.GetProperty("data").GetProperty("annotations")[0].GetProperty("id").GetInt32());
            Assert.Equal(int.MaxValue, comments.GetProperty("data").GetProperty("comments")[0].GetProperty("id").GetInt32());
            Assert.Equal(400, wide.GetProperty("code").GetInt32());
        }

        [Fact]
        public async Task OutlookAddinPackageOfTheAskedBitnessIsDownloaded()
        {
            string folder = System.IO.Path.Combine(server.ServerFolder, "wwwroot", "officeaddin");
            System.IO.Directory.CreateDirectory(folder);
            await System.IO.File.WriteAllBytesAsync(System.IO.Path.Combine(folder, "CloudAttachment-x32.exe"), new byte[] { 3, 2 });
            await System.IO.File.WriteAllBytesAsync(System.IO.Path.Combine(folder, "CloudAttachment-x64.exe"), new byte[] { 6, 4, 0 });

            Assert.Equal(new byte[] { 3, 2 }, await server.Client.GetByteArrayAsync("/OfficeAddin/Outlookplug?bit=32"));
            Assert.Equal(new byte[] { 6, 4, 0 }, await server.Client.GetByteArrayAsync("/OfficeAddin/Outlookplug"));
        }

        private async Task<JsonElement> GetAsync(string path)
        {
            HttpResponseMessage response = await server.Client.GetAsync(path);
            return JsonDocument.Parse(await response.Content.ReadAsStringAsync()).RootElement;
        }
    }
}
