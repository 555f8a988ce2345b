using System.Collections.Generic;

namespace MelvoZa.Website.Core.Preview.WaterMarker
{
    /// <summary>
    /// A watermark text to fill and what it is filled from.
    /// </summary>
    public class ProcessArgs
    {
        public string OrginText { get; set; }

        public int FileId { get; set; }

        public int FileVerId { get; set; }

        public Dictionary<string, string> ExtraParams { get; set; }
    }
}
