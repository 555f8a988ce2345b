using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Xunit;

namespace MelvoZa.Tests
{
    /// <summary>
    /// The InWriter clients' chapter documents: the page of a file version that a chapter (kept in the search index,
    /// or among the favorite chapters) names, cut out of the presentation and kept in the shared storage.
    /// </summary>
    [Collection("server")]
    public class InWriterTests
    {
        private const string PresentationNs = "http://schemas.openxmlformats.org/presentationml/2006/main";
        private const string RelationshipNs = "http://schemas.openxmlformats.org/officeDocument/2006/relationships";
        private readonly ServerFixture server;

        public InWriterTests(ServerFixture server)
        {
            this.server = server;
        }

        [Fact]
        public async Task ChapterDocIsThePageOfTheIndexedOrFavoriteChapter()
        {
            string token = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);
            int fileVerId = (await server.UploadAsync(token, 1, "chapters-" + Guid.NewGuid().ToString("N") + ".pptx", Presentation(3)))
                .GetProperty("files")[0].GetProperty("fileVerId").GetInt32();
            string indexed = Guid.NewGuid().ToString("N");
            string favorite = Guid.NewGuid().ToString("N");
            using (var search = new HttpClient())
            {
                var chapter = new StringContent($"{{\"chapterid\":\"{indexed}\",\"fileverid\":\"{fileVerId}\",\"sort\":2}}", Encoding.UTF8, "application/json");
                (await search.PutAsync($"http://127.0.0.1:19200/iwfilechapter/_doc/{indexed}?refresh=true", chapter)).EnsureSuccessStatusCode();
            }
            await server.ExecuteAsync($"insert into IwFavoriteChapter (ChapterId, FileVerId, Sort) values ('{favorite}', '{fileVerId}', 3)");

            Assert.Equal(new[] { "ppt/slides/slide2.xml" }, await SlidesAsync(indexed));
            Assert.Equal(new[] { "ppt/slides/slide3.xml" }, await SlidesAsync(favorite));
            Assert.Equal(HttpStatusCode.BadRequest, (await server.Client.GetAsync("/InWriter/GetChapterDoc?chapterId=a/b")).StatusCode);
        }

        private async Task<string[]> SlidesAsync(string chapterId)
        {
            byte[] document = await server.Client.GetByteArrayAsync("/InWriter/GetChapterDoc?chapterId=" + chapterId);
            using (var zip = new ZipArchive(new MemoryStream(document)))
            {
                return zip.Entries.Select(e => e.FullName).Where(n => n.StartsWith("ppt/slides/")).ToArray();
            }
        }

        /// <summary>
        /// A presentation of that many (empty) slides, with only the parts that the page cutting reads.
        /// </summary>
        private static byte[] Presentation(int slides)
        {
            var stream = new MemoryStream();
            using (var zip = new ZipArchive(stream, ZipArchiveMode.Create))
            {
                var types = new StringBuilder("<Types xmlns=\"http://schemas.openxmlformats.org/package/2006/content-types\"><Default Extension=\"rels\" ContentType=\"application/vnd.openxmlformats-package.relationships+xml\"/><Default Extension=\"xml\" ContentType=\"application/xml\"/><Override PartName=\"/ppt/presentation.xml\" ContentType=\"application/vnd.openxmlformats-officedocument.presentationml.presentation.main+xml\"/>");
                var ids = new StringBuilder();
                var relationships = new StringBuilder();
                for (int i = 1; i <= slides; i++)
                {
                    types.Append($"<Override PartName=\"/ppt/slides/slide{i}.xml\" ContentType=\"application/vnd.openxmlformats-officedocument.presentationml.slide+xml\"/>");
                    ids.Append($"<p:sldId id=\"{255 + i}\" r:id=\"rId{i}\"/>");
                    relationships.Append($"<Relationship Id=\"rId{i}\" Type=\"{RelationshipNs}/slide\" Target=\"slides/slide{i}.xml\"/>");
                    Write(zip, $"ppt/slides/slide{i}.xml", $"<p:sld xmlns:p=\"{PresentationNs}\"><p:cSld><p:spTree><p:nvGrpSpPr><p:cNvPr id=\"1\" name=\"\"/><p:cNvGrpSpPr/><p:nvPr/></p:nvGrpSpPr><p:grpSpPr/></p:spTree></p:cSld></p:sld>");
                }
                Write(zip, "[Content_Types].xml", types + "</Types>");
                Write(zip, "_rels/.rels", $"<Relationships xmlns=\"http://schemas.openxmlformats.org/package/2006/relationships\"><Relationship Id=\"rId1\" Type=\"{RelationshipNs}/officeDocument\" Target=\"ppt/presentation.xml\"/></Relationships>");
                Write(zip, "ppt/presentation.xml", $"<p:presentation xmlns:p=\"{PresentationNs}\" xmlns:r=\"{RelationshipNs}\"><p:sldIdLst>{ids}</p:sldIdLst></p:presentation>");
                Write(zip, "ppt/_rels/presentation.xml.rels", $"<Relationships xmlns=\"http://schemas.openxmlformats.org/package/2006/relationships\">{relationships}</Relationships>");
            }
            return stream.ToArray();
        }

        private static void Write(ZipArchive zip, string name, string xml)
        {
            using (var writer = new StreamWriter(zip.CreateEntry(name).Open()))
            {
                writer.Write(xml);
            }
        }
    }
}
