using System.ComponentModel.DataAnnotations;

namespace MelvoZa.Data.DataEntities
{
    /// <summary>
    /// A watermark set on a folder (FolderId 0: on the whole system), with its settings as the handlers send them.
    /// </summary>
    public class DmsFolderWatermarkDataEntity
    {
        [Key]
        public int WatermarkId { get; set; }

        public int FolderId { get; set; }

        public string WatermarkName { get; set; }

        public int WatermarkType { get; set; }

        public int WatermarkAction { get; set; }

        [StringLength(4000)]
        public string WatermarkCfg { get; set; }

        public string WatermarkFiletype { get; set; }

        public bool Inherit { get; set; }

        public int InheritWatermarkId { get; set; }
    }
}
