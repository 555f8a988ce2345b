namespace MelvoZa.Conversion
{
    /// <summary>
    /// The address of a preview (or online-editing) server of a region, for one converter setting.
    /// </summary>
    public class ConverterRegionPreviewUrl
    {
        public int RegionId { get; set; }

        public int ConfigId { get; set; }

        public string PreviewerUrl { get; set; }
    }
}
