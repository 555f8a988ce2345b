namespace MelvoZa.Website.Core.Preview.WaterMarker
{
    /// <summary>
    /// How a file gets its watermark: drawn from watermark infos, already done on the stream, or none.
    /// </summary>
    public enum WaterMarkType
    {
        Normal = 0,
        Stream = 1,
        None = 2
    }
}
