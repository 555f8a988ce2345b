using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace MelvoZa.Data.DataEntities
{
    /// <summary>
    /// The configuration XML and the archive condition XML of a folder (table DmsFolderConfig).
    /// </summary>
    public class DmsFolderConfigDataEntity
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        public int FolderId { get; set; }

        [StringLength(65535)]
        public string CfgXml { get; set; }

        [StringLength(65535)]
        public string ArchiveConditionXml { get; set; }
    }
}
