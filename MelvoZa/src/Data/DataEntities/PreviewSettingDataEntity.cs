using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace MelvoZa.Data.DataEntities
{
    /// <summary>
    /// A setting of the preview page (its buttons and menu), by the fixed id the program names it with.
    /// </summary>
    public class PreviewSettingDataEntity
    {
        [Key, DatabaseGenerated(DatabaseGeneratedOption.None)]
        public int SettingId { get; set; }

        public string SettingKey { get; set; }

        public int SettingValue { get; set; }

        public int SettingType { get; set; }

        public bool IsShow { get; set; }
    }
}
