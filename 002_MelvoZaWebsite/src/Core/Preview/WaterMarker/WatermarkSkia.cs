using System;
using System.IO;

namespace MelvoZa.Website.Core.Preview.WaterMarker
{
    /// <summary>
    /// Picture work for watermarks.
    /// </summary>
    public static class WatermarkSkia
    {
        /// <summary>
        /// Saves the picture in the stream as a PNG file.
        /// </summary>
        public static void StreamToPngImage(Stream stream, string path)
        {
            throw new NotImplementedException();
        }
    }
}
