using System;
using System.IO;

namespace MelvoZa.Website.Core.Preview.WaterMarker
{
    /// <summary>
    /// Runs one watermarking.
    /// </summary>
    public class WatermarkStart
    {
        public WatermarkStart(WatermarkConfig config)
        {
            throw new NotImplementedException();
        }

        public Stream AddWatermark()
        {
            throw new NotImplementedException();
        }
    }
}
