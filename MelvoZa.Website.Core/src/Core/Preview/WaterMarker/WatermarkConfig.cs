using System.Collections.Generic;
using System.IO;

namespace MelvoZa.Website.Core.Preview.WaterMarker
{
    /// <summary>
    /// What one watermarking run works on: the file's stream, its kind (an extension, or empty to tell it from
    /// the content) and the watermarks to draw on it.
    /// </summary>
    public class WatermarkConfig
    {
        public Stream Source { get; set; }

        public string FileSuffix { get; set; }

        public List<WaterMarkInfo> WaterMarkInfos { get; set; }
    }
}
