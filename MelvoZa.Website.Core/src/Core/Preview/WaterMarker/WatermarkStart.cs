using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using PdfSharp.Drawing;
using PdfSharp.Pdf;
using PdfSharp.Pdf.IO;
using SkiaSharp;

namespace MelvoZa.Website.Core.Preview.WaterMarker
{
    /// <summary>
    /// Runs one watermarking: draws the marks on a picture (saved again in its format, PNG where SkiaSharp writes
    /// no such format) or on the pages of a PDF document (with PDFsharp), or puts them after the body of an HTML
    /// page, the page's own content kept in the body's first div; a stream of another kind comes back as it is.
    /// </summary>
    public class WatermarkStart
    {
        private readonly WatermarkConfig config;

        public WatermarkStart(WatermarkConfig config)
        {
            this.config = config;
        }

        public Stream AddWatermark()
        {
            var data = new MemoryStream();
            config.Source.CopyTo(data);
            byte[] bytes = data.ToArray();
            var marks = config.WaterMarkInfos.Select(info => (info, mark: WatermarkSkia.CreateMark(info))).Where(m => m.mark != null).ToList();
            try
            {
                using (var codec = SKCodec.Create(new MemoryStream(bytes)))
                {
                    if (codec != null)
                    {
                        return MarkPicture(bytes, codec.EncodedFormat, marks);
                    }
                }
                if (bytes.Length > 4 && Encoding.ASCII.GetString(bytes, 0, 4) == "%PDF")
                {
                    return MarkPdf(bytes, marks);
                }
                string text = Encoding.UTF8.GetString(bytes);
                if (config.FileSuffix == ".html" || text.IndexOf("<body", StringComparison.OrdinalIgnoreCase) > -1)
                {
                    return MarkHtml(text, marks);
                }
                return new MemoryStream(bytes);
            }
            finally
            {
                marks.ForEach(m => m.mark.Dispose());
            }
        }

        private static Stream MarkPicture(byte[] bytes, SKEncodedImageFormat format, List<(WaterMarkInfo info, SKBitmap mark)> marks)
        {
            using (var decoded = SKBitmap.Decode(bytes))
            using (var bitmap = decoded.Copy(SKImageInfo.PlatformColorType))
            {
                using (var canvas = new SKCanvas(bitmap))
                {
                    foreach (var (info, mark) in marks)
                    {
                        WatermarkSkia.Places(bitmap.Width, bitmap.Height, mark.Width, mark.Height, info.Cfg).ForEach(place => canvas.DrawBitmap(mark, place));
                    }
                }
                var written = format == SKEncodedImageFormat.Jpeg || format == SKEncodedImageFormat.Webp ? format : SKEncodedImageFormat.Png;
                using (var image = SKImage.FromBitmap(bitmap))
                using (var encoded = image.Encode(written, 90))
                {
                    return new MemoryStream(encoded.ToArray());
                }
            }
        }

        /// <summary>
        /// Draws the marks over every page of a PDF document (a mark's pixel is a point of the page).
        /// </summary>
        private static Stream MarkPdf(byte[] bytes, List<(WaterMarkInfo info, SKBitmap mark)> marks)
        {
            using (var document = PdfReader.Open(new MemoryStream(bytes), PdfDocumentOpenMode.Modify))
            {
                var images = marks.Select(m => (m.info, m.mark, image: XImage.FromStream(new MemoryStream(SKImage.FromBitmap(m.mark).Encode(SKEncodedImageFormat.Png, 100).ToArray())))).ToList();
                foreach (PdfPage page in document.Pages)
                {
                    using (var graphics = XGraphics.FromPdfPage(page, XGraphicsPdfPageOptions.Append))
                    {
                        foreach (var (info, mark, image) in images)
                        {
                            foreach (var place in WatermarkSkia.Places((float)page.Width.Point, (float)page.Height.Point, mark.Width, mark.Height, info.Cfg))
                            {
                                graphics.DrawImage(image, place.X, place.Y, mark.Width, mark.Height);
                            }
                        }
                    }
                }
                var marked = new MemoryStream();
                document.Save(marked, false);
                marked.Position = 0;
                return marked;
            }
        }

        private static Stream MarkHtml(string html, List<(WaterMarkInfo info, SKBitmap mark)> marks)
        {
            var images = new StringBuilder();
            foreach (var (info, mark) in marks)
            {
                using (var image = SKImage.FromBitmap(mark))
                using (var png = image.Encode(SKEncodedImageFormat.Png, 100))
                {
                    string position = (info.Cfg.tiled ?? "1") == "1" ? "left:0;top:0;width:100%;height:100%;background-repeat:repeat" : "left:50%;top:50%;width:" + mark.Width + "px;height:" + mark.Height + "px;transform:translate(-50%,-50%)";
                    images.Append("<div class=\"watermark\" style=\"position:fixed;" + position + ";pointer-events:none;z-index:9999;background-image:url(data:image/png;base64,"
                        + Convert.ToBase64String(png.ToArray()) + ")\"></div>");
                }
            }
            int bodyStart = html.IndexOf("<body", StringComparison.OrdinalIgnoreCase);
            int contentStart = html.IndexOf('>', bodyStart) + 1;
            int bodyEnd = html.LastIndexOf("</body>", StringComparison.OrdinalIgnoreCase);
            bodyEnd = bodyEnd < contentStart ? html.Length : bodyEnd;
            string marked = html.Substring(0, contentStart) + "<div>" + html.Substring(contentStart, bodyEnd - contentStart) + "</div>" + images + html.Substring(bodyEnd);
            return new MemoryStream(Encoding.UTF8.GetBytes(marked));
        }
    }
}
