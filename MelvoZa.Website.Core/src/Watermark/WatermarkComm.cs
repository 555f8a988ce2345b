using System;
using System.DrawingCore;
using System.DrawingCore.Imaging;
using System.IO;
using MelvoZa.Common;
using SkiaSharp;

namespace MelvoZa.Watermark
{
    /// <summary>
    /// Helpers of the watermark handlers: watermark pictures turned, made clear and written as base64 PNG, keys and
    /// saved files.
    /// </summary>
    public static class WatermarkComm
    {
        public static string GetBase64FromBitmap(Image image)
        {
            using (var png = new MemoryStream())
            {
                image.Save(png, ImageFormat.Png);
                return Convert.ToBase64String(png.ToArray());
            }
        }

        /// <summary>
        /// The picture made clear to the level (1 to 10; 10 and above: as it is).
        /// </summary>
        public static Image TransparentImage(Image image, int level)
        {
            return Redraw(image, image.Width, image.Height, (canvas, picture) =>
                canvas.DrawBitmap(picture, 0, 0, new SKPaint { Color = SKColors.White.WithAlpha((byte)(255 * Math.Clamp(level, 0, 10) / 10)) }));
        }

        /// <summary>
        /// The picture turned clockwise by the angle (degrees), on a canvas that holds it whole.
        /// </summary>
        public static Image RotateImg(Image image, int angle)
        {
            double radians = angle * Math.PI / 180;
            double cos = Math.Abs(Math.Cos(radians)), sin = Math.Abs(Math.Sin(radians));
            int width = (int)Math.Ceiling(image.Width * cos + image.Height * sin), height = (int)Math.Ceiling(image.Width * sin + image.Height * cos);
            return Redraw(image, width, height, (canvas, picture) =>
            {
                canvas.Translate(width / 2f, height / 2f);
                canvas.RotateDegrees(angle);
                canvas.DrawBitmap(picture, -picture.Width / 2f, -picture.Height / 2f);
            });
        }

        public static string MD5Encoding(string text)
        {
            return Cryptography.MD5Encoding(text);
        }

        public static void SaveFile(string path, Stream stream)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            stream.Position = 0;
            using (var file = File.Create(path))
            {
                stream.CopyTo(file);
            }
            stream.Position = 0;
        }

        private static Image Redraw(Image image, int width, int height, Action<SKCanvas, SKBitmap> draw)
        {
            using (var png = new MemoryStream())
            {
                image.Save(png, ImageFormat.Png);
                using (var picture = SKBitmap.Decode(png.ToArray()))
                using (var result = new SKBitmap(width, height))
                using (var canvas = new SKCanvas(result))
                {
                    canvas.Clear(SKColors.Transparent);
                    draw(canvas, picture);
                    canvas.Flush();
                    return Image.FromStream(new MemoryStream(SKImage.FromBitmap(result).Encode(SKEncodedImageFormat.Png, 100).ToArray()));
                }
            }
        }
    }
}
