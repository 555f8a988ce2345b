using System;

namespace MelvoZa.Website.Core.Preview.WaterMarker
{
    /// <summary>
    /// Fills the custom placeholders of watermark texts.
    /// </summary>
    public class MarkManager
    {
        public static MarkManager Instance { get; } = new MarkManager();

        public string Process(ProcessArgs args)
        {
            throw new NotImplementedException();
        }
    }
}
