namespace MelvoZa.Website.Core.Preview.WaterMarker
{
    /// <summary>
    /// How a file gets its watermark: drawn from watermark infos, already done on the stream, none, or drawn for
    /// the watermark data a page shows (the loading type the region's watermark data is asked with).
    /// </summary>
    public enum WaterMarkType
    {
        Normal = 0,
        Stream = 1,
        None = 2,
        WatermarkJson = 3
    }
}
