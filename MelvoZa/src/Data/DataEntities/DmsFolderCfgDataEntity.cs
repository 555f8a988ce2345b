using System.ComponentModel.DataAnnotations;

namespace MelvoZa.Data.DataEntities
{
    /// <summary>
    /// A setting of a folder, by its kind (CfgKind).
    /// </summary>
    public class DmsFolderCfgDataEntity
    {
        [Key]
        public int Id { get; set; }

        public int FolderId { get; set; }

        public int CfgKind { get; set; }

        [StringLength(4000)]
        public string CfgValue { get; set; }
    }
}
