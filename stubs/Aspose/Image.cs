// Stand-in for Aspose.Imaging.Image and the PNG save options: without a licence (none can be set, see License.cs)
// the stand-in loads no image.
using System;
using System.IO;
using Aspose.Imaging.ImageOptions;

namespace Aspose.Imaging
{
    public class Image : IDisposable
    {
        public static Image Load(string filePath)
        {
            throw new InvalidOperationException("No licence is set: " + filePath + " can't be loaded.");
        }

        public void Save(Stream stream, ImageOptionsBase options)
        {
            throw new InvalidOperationException("No licence is set: the image can't be saved.");
        }

        public void Dispose()
        {
        }
    }
}

namespace Aspose.Imaging.ImageOptions
{
    public abstract class ImageOptionsBase
    {
        public VectorRasterizationOptions VectorRasterizationOptions { get; set; }
    }

    public class PngOptions : ImageOptionsBase
    {
    }

    public class VectorRasterizationOptions
    {
    }

    public class SvgRasterizationOptions : VectorRasterizationOptions
    {
    }
}
