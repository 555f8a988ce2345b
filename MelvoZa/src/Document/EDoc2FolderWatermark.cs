namespace MelvoZa.Document
{
    /// <summary>
    /// A watermark set on a folder.
    /// </summary>
    public class EDoc2FolderWatermark
    {
        public int WatermarkId { get; set; }

        public int FolderId { get; set; }

        public string WatermarkName { get; set; }

        public int WatermarkType { get; set; }

        /// <summary>
        /// Where the watermark shows (bits of WatermarkActionEnum).
        /// </summary>
        public int WatermarkAction { get; set; }

        /// <summary>
        /// The watermark's settings (text, font, position ...).
        /// </summary>
        public string WatermarkCfg { get; set; }

        /// <summary>
        /// The extensions of the files it marks.
        /// </summary>
        public string WatermarkFiletype { get; set; }

        public bool Inherit { get; set; }

        public int InheritWatermarkId { get; set; }
    }

    /// <summary>
    /// Where a watermark shows: on the preview.
    /// </summary>
    public enum WatermarkActionEnum
    {
        显示 = 1
    }
}
