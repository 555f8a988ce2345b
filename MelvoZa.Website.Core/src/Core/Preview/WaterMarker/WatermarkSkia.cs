using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using MelvoZa.Website.WebControls;
using SkiaSharp;

namespace MelvoZa.Website.Core.Preview.WaterMarker
{
    /// <summary>
    /// Picture work for watermarks, on SkiaSharp. Clarity runs from 0 to 10 (10: opaque); a rotation turns a mark
    /// counter-clockwise by its degrees.
    /// </summary>
    public static class WatermarkSkia
    {
        /// <summary>
        /// Saves the picture in the stream as a PNG file.
        /// </summary>
        public static void StreamToPngImage(Stream stream, string path)
        {
            using (var bitmap = SKBitmap.Decode(stream))
            {
                SavePng(bitmap, path);
            }
        }

        /// <summary>
        /// Saves the text drawn in the color and size (pixels), turned and made clear as asked, with a margin around
        /// it and moved by the offsets, as a PNG file.
        /// </summary>
        public static void CreateTextToImage(string text, string path, int size, string color, int clarity, int rotate, int margin, int offsetX, int offsetY)
        {
            using (var textBitmap = TextBitmap(text, size, color, margin, offsetX, offsetY))
            using (var mark = Mark(textBitmap, clarity, rotate))
            {
                SavePng(mark, path);
            }
        }

        public static string GetBase64FromImage(string path)
        {
            return Convert.ToBase64String(File.ReadAllBytes(path));
        }

        /// <summary>
        /// The mark of one watermark as it is drawn on a file: its text, or its picture (a local file), turned and
        /// made clear as its settings say; null when it has nothing to draw.
        /// </summary>
        internal static SKBitmap CreateMark(WaterMarkInfo info)
        {
            var cfg = info.Cfg ?? new WatermarkCfg();
            SKBitmap content;
            if (info.WatermarkType == WatermarkTypeEnum.Text)
            {
                content = string.IsNullOrEmpty(info.Text) ? null : TextBitmap(info.Text, ToInt(cfg.size, 0), cfg.color, 4, 0, 0);
            }
            else
            {
                content = string.IsNullOrEmpty(info.Picture) || !File.Exists(info.Picture) ? null : SKBitmap.Decode(info.Picture);
            }
            if (content == null)
            {
                return null;
            }
            using (content)
            {
                return Mark(content, ToInt(cfg.clarity, 9), ToInt(cfg.rotate, 0));
            }
        }

        /// <summary>
        /// Where the mark goes on a page of the size: tiled over it (the default), or once at its position (words of
        /// top, bottom, left and right; else the middle); moved by translateX and translateY.
        /// </summary>
        internal static List<SKPoint> Places(float width, float height, int markWidth, int markHeight, WatermarkCfg cfg)
        {
            int moveX = ToInt(cfg.translateX, 0), moveY = ToInt(cfg.translateY, 0);
            var places = new List<SKPoint>();
            if ((cfg.tiled ?? "1") == "1")
            {
                int stepX = markWidth + Math.Max(markWidth / 2, 20), stepY = markHeight + Math.Max(markHeight / 2, 20);
                for (int y = moveY % stepY - stepY; y < height; y += stepY)
                {
                    for (int x = moveX % stepX - stepX; x < width; x += stepX)
                    {
                        places.Add(new SKPoint(x, y));
                    }
                }
                return places;
            }
            string position = (cfg.position ?? "").ToLower();
            float left = position.Contains("left") ? 0 : position.Contains("right") ? width - markWidth : (width - markWidth) / 2f;
            float top = position.Contains("top") ? 0 : position.Contains("bottom") ? height - markHeight : (height - markHeight) / 2f;
            places.Add(new SKPoint(left + moveX, top + moveY));
            return places;
        }

        internal static int ToInt(string value, int otherwise)
        {
            return int.TryParse(value, out int number) ? number : otherwise;
        }

        private static SKBitmap TextBitmap(string text, int size, string color, int margin, int offsetX, int offsetY)
        {
            char wide = text.FirstOrDefault(c => c > 127);
            var typeface = (wide == default(char) ? null : SKFontManager.Default.MatchCharacter(wide)) ?? SKTypeface.Default;
            using (var font = new SKFont(typeface, size > 0 ? size : 24))
            using (var paint = new SKPaint { Color = SKColor.TryParse(color ?? "", out SKColor textColor) ? textColor : SKColors.Gray, IsAntialias = true })
            {
                var metrics = font.Metrics;
                var bitmap = new SKBitmap((int)Math.Ceiling(font.MeasureText(text)) + 2 * margin + Math.Abs(offsetX), (int)Math.Ceiling(metrics.Descent - metrics.Ascent) + 2 * margin + Math.Abs(offsetY));
                using (var canvas = new SKCanvas(bitmap))
                {
                    canvas.Clear(SKColors.Transparent);
                    canvas.DrawText(text, margin + Math.Max(offsetX, 0), margin + Math.Max(offsetY, 0) - metrics.Ascent, font, paint);
                }
                return bitmap;
            }
        }

        private static SKBitmap Mark(SKBitmap content, int clarity, int rotate)
        {
            double radians = rotate * Math.PI / 180;
            double cos = Math.Abs(Math.Cos(radians)), sin = Math.Abs(Math.Sin(radians));
            var mark = new SKBitmap((int)Math.Ceiling(content.Width * cos + content.Height * sin), (int)Math.Ceiling(content.Width * sin + content.Height * cos));
            using (var canvas = new SKCanvas(mark))
            using (var paint = new SKPaint { Color = SKColors.White.WithAlpha((byte)(255 * Math.Clamp(clarity + 1, 1, 10) / 10)) })
            {
                canvas.Clear(SKColors.Transparent);
                canvas.Translate(mark.Width / 2f, mark.Height / 2f);
                canvas.RotateDegrees(-rotate);
                canvas.DrawBitmap(content, -content.Width / 2f, -content.Height / 2f, paint);
            }
            return mark;
        }

        private static void SavePng(SKBitmap bitmap, string path)
        {
            using (var image = SKImage.FromBitmap(bitmap))
            using (var data = image.Encode(SKEncodedImageFormat.Png, 100))
            using (var file = File.Create(path))
            {
                data.SaveTo(file);
            }
        }
    }
}
