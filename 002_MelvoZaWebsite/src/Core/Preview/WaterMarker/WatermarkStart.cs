using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using SkiaSharp;

namespace MelvoZa.Website.Core.Preview.WaterMarker
{
    /// <summary>
    /// Runs one watermarking: draws the marks on a picture (saved again in its format, PNG where SkiaSharp writes
    /// no such format), or puts them after the body of an HTML page, the page's own content kept in the body's
    /// first div; a stream of another kind comes back as it is.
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
                        WatermarkSkia.DrawMark(canvas, bitmap.Width, bitmap.Height, mark, info.Cfg);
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
