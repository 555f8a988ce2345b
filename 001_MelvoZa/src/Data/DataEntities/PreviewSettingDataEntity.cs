using System.ComponentModel.DataAnnotations;

namespace MelvoZa.Data.DataEntities
{
    /// <summary>
    /// A setting of the preview page (its buttons and menu).
    /// </summary>
    public class PreviewSettingDataEntity
    {
        [Key]
        public int SettingId { get; set; }

        public string SettingKey { get; set; }

        public int SettingValue { get; set; }

        public int SettingType { get; set; }

        public bool IsShow { get; set; }
    }
}
