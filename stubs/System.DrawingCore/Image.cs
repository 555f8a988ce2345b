// Stand-in for System.DrawingCore.Image (ZKWeb.System.Drawing): an image held as a SkiaSharp bitmap, saved in a
// chosen format; the encoded bytes it was read from are kept so that a format SkiaSharp can't write (GIF, BMP) is saved
// as read, until a Graphics draws on it.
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

        internal float VerticalResolution { get; set; } = 96;

        public int Width
        {
            get { return SkBitmap.Width; }
        }

        public int Height
        {
            get { return SkBitmap.Height; }
        }

        /// <summary>
        /// The format the image was read in; PNG for an image made in memory.
        /// </summary>
        public ImageFormat RawFormat
        {
            get { return EncodedData != null ? ImageFormat.Of(EncodedFormat) : ImageFormat.Png; }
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

        public static Image FromStream(Stream stream, bool useEmbeddedColorManagement)
        {
            return new Bitmap(stream);
        }

        /// <summary>
        /// Saves in the format the file name's extension names, else in the format the image was read in.
        /// </summary>
        public void Save(string filename)
        {
            Save(filename, ImageFormat.OfExtension(Path.GetExtension(filename)) ?? RawFormat);
        }

        public void Save(string filename, ImageFormat format)
        {
            using (var stream = new FileStream(filename, FileMode.Create))
            {
                Save(stream, format);
            }
        }

        public void Save(Stream stream, ImageFormat format)
        {
            if (EncodedData != null && EncodedFormat == format.SkFormat)
            {
                stream.Write(EncodedData, 0, EncodedData.Length);
                return;
            }
            using (var image = SKImage.FromBitmap(SkBitmap))
            using (var data = image.Encode(format.SkFormat, 90))
            {
                if (data == null)
                {
                    throw new NotSupportedException(format.SkFormat + " images can only be saved from data read in that format");
                }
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
