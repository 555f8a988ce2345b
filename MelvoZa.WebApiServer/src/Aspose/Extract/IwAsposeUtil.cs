using System;
using System.IO;
using System.Linq;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Presentation;

namespace MelvoZa.Aspose.Extract
{
    /// <summary>
    /// Takes pages out of the InWriter clients' documents (with the Open XML SDK).
    /// </summary>
    public static class IwAsposeUtil
    {
        /// <summary>
        /// A presentation (".pptx") that holds only the page (slide) pageNum, from 1, of the given presentation.
        /// </summary>
        public static MemoryStream GetPptByPageNum(Stream stream, float pageNum, string extname)
        {
            if (!string.Equals(extname, ".pptx", StringComparison.OrdinalIgnoreCase))
            {
                throw new NotSupportedException("不支持的文件类型：" + extname);
            }
            var memoryStream = new MemoryStream();
            stream.CopyTo(memoryStream);
            using (var presentation = PresentationDocument.Open(memoryStream, true))
            {
                var presentationPart = presentation.PresentationPart;
                var slideIds = presentationPart.Presentation.SlideIdList.Elements<SlideId>().ToList();
                int keep = (int)pageNum - 1;
                if (keep < 0 || keep >= slideIds.Count)
                {
                    throw new ArgumentOutOfRangeException(nameof(pageNum), pageNum, "no such page");
                }
                for (int index = 0; index < slideIds.Count; index++)
                {
                    if (index != keep)
                    {
                        var slidePart = presentationPart.GetPartById(slideIds[index].RelationshipId);
                        slideIds[index].Remove();
                        presentationPart.DeletePart(slidePart);
                    }
                }
                presentationPart.Presentation.Save();
            }
            return memoryStream;
        }
    }
}
