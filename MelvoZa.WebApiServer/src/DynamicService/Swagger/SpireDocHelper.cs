using System.IO;
using System.Text;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Wordprocessing;
using MelvoZa.Dto.Org;
using Microsoft.AspNetCore.Hosting;

namespace MelvoZa.DynamicService.Swagger
{
    /// <summary>
    /// Turns the Swagger pages of the API into documents, with files under the web root.
    /// </summary>
    public class SpireDocHelper
    {
        private readonly IWebHostEnvironment _hostingEnvironment;

        public SpireDocHelper(IWebHostEnvironment hostingEnvironment)
        {
            _hostingEnvironment = hostingEnvironment;
        }

        /// <summary>
        /// Writes the interface document (its HTML) as a file of the type (".html" or ".docx") named sysVer + type under
        /// tempPath, and answers its content.
        /// </summary>
        public ConversResult SwaggerHtmlConvers(string html, string sysVer, string type, string tempPath)
        {
            byte[] bytes;
            switch (type.ToLowerInvariant())
            {
                case ".html":
                case ".htm":
                    bytes = Encoding.UTF8.GetBytes(html);
                    break;
                case ".docx":
                    bytes = HtmlToDocx(html);
                    break;
                default:
                    return new ConversResult { Successed = false, Message = "不支持的文件类型：" + type };
            }
            Directory.CreateDirectory(tempPath);
            File.WriteAllBytes(Path.Combine(tempPath, sysVer + type), bytes);
            return new ConversResult { Successed = true, Data = new MemoryStream(bytes) };
        }

        /// <summary>
        /// A Word document that holds the HTML as its content (an HTML part the word processor imports when it opens it).
        /// </summary>
        private static byte[] HtmlToDocx(string html)
        {
            using (var memoryStream = new MemoryStream())
            {
                using (var document = WordprocessingDocument.Create(memoryStream, DocumentFormat.OpenXml.WordprocessingDocumentType.Document))
                {
                    var mainPart = document.AddMainDocumentPart();
                    var htmlPart = mainPart.AddAlternativeFormatImportPart(AlternativeFormatImportPartType.Html, "swaggerHtml");
                    using (var htmlStream = new MemoryStream(Encoding.UTF8.GetBytes(html)))
                    {
                        htmlPart.FeedData(htmlStream);
                    }
                    mainPart.Document = new DocumentFormat.OpenXml.Wordprocessing.Document(new Body(new AltChunk { Id = "swaggerHtml" }));
                }
                return memoryStream.ToArray();
            }
        }
    }

    /// <summary>
    /// The answer of a conversion: whether it succeeded, the message when not, and the document's content.
    /// </summary>
    public class ConversResult : ResultMessage
    {
        public Stream Data { get; set; }
    }
}
