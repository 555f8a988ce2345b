// Stand-in for System.DrawingCore.Imaging.ImageFormat (ZKWeb.System.Drawing): the file formats an image is saved in.
using SkiaSharp;

namespace System.DrawingCore.Imaging
{
    public sealed class ImageFormat
    {
        private ImageFormat(SKEncodedImageFormat skFormat)
        {
            SkFormat = skFormat;
        }

        internal SKEncodedImageFormat SkFormat { get; private set; }

        public static ImageFormat Jpeg { get; } = new ImageFormat(SKEncodedImageFormat.Jpeg);

        public static ImageFormat Gif { get; } = new ImageFormat(SKEncodedImageFormat.Gif);

        public static ImageFormat Png { get; } = new ImageFormat(SKEncodedImageFormat.Png);

        internal static ImageFormat Of(SKEncodedImageFormat skFormat)
        {
            return skFormat == SKEncodedImageFormat.Jpeg ? Jpeg : skFormat == SKEncodedImageFormat.Gif ? Gif
                : skFormat == SKEncodedImageFormat.Png ? Png : new ImageFormat(skFormat);
        }

        /// <summary>
        /// The format a file extension names (".jpg", ".png" ...), or null.
        /// </summary>
        internal static ImageFormat OfExtension(string extension)
        {
            switch ((extension ?? string.Empty).ToLowerInvariant())
            {
                case ".jpg":
                case ".jpeg":
                    return Jpeg;
                case ".png":
                    return Png;
                case ".gif":
                    return Gif;
                case ".bmp":
                    return Of(SKEncodedImageFormat.Bmp);
                default:
                    return null;
            }
        }
    }
}
