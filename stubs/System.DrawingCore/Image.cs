// Stand-in for System.DrawingCore.Image (ZKWeb.System.Drawing): an image held as a SkiaSharp bitmap, saved in a
// chosen format; the encoded bytes it was read from are kept so that a format SkiaSharp can't write (GIF) is saved as read.
using SkiaSharp;
using System;
using System.DrawingCore.Imaging;
using System.IO;

namespace System.DrawingCore
{
    public abstract class Image : IDisposable
    {
        internal SKBitmap SkBitmap { get; set; }

        internal byte[] EncodedData { get; set; }

        internal SKEncodedImageFormat EncodedFormat { get; set; }

        public int Width
        {
            get { return SkBitmap.Width; }
        }

        public int Height
        {
            get { return SkBitmap.Height; }
        }

        public static Image FromFile(string filename)
        {
            return new Bitmap(filename);
        }

        /// <summary>
        /// Reads an image from the stream's current position.
        /// </summary>
        public static Image FromStream(Stream stream)
        {
            return new Bitmap(stream);
        }

        public void Save(Stream stream, ImageFormat format)
        {
            if (EncodedData != null && EncodedFormat == format.SkFormat)
            {
                stream.Write(EncodedData, 0, EncodedData.Length);
                return;
            }
            if (format.SkFormat == SKEncodedImageFormat.Gif)
            {
                throw new NotSupportedException("GIF images can only be saved from GIF data");
            }
            using (var image = SKImage.FromBitmap(SkBitmap))
            using (var data = image.Encode(format.SkFormat, 90))
            {
                data.SaveTo(stream);
            }
        }

        public void Dispose()
        {
            if (SkBitmap != null)
            {
                SkBitmap.Dispose();
                SkBitmap = null;
            }
        }
    }
}
