using System.ComponentModel.DataAnnotations;

namespace MelvoZa.Data.DataEntities
{
    /// <summary>
    /// The preview server address of a region for a converter setting.
    /// </summary>
    public class ConverterRegionPreviewUrlDataEntity
    {
        [Key]
        public int Id { get; set; }

        public int RegionId { get; set; }

        public int ConfigId { get; set; }

        public string PreviewerUrl { get; set; }
    }
}
