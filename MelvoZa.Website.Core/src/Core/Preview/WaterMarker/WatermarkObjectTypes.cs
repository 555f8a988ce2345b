namespace MelvoZa.Website.Core.Preview.WaterMarker
{
    /// <summary>
    /// What a watermark is put on: a previewed file or a downloaded one.
    /// </summary>
    public enum WatermarkObjectTypes
    {
        File = 1,
        Download = 2
    }
}
