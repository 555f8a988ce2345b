using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace MelvoZa.Data.DataEntities
{
    /// <summary>
    /// A shortcut: the file (FileType 32) that stands for it, and the folder (ScObjType 1) or file (2) it points at.
    /// </summary>
    public class DmsShortcutDataEntity
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        public int FileId { get; set; }

        public int ScObjId { get; set; }

        public int ScObjType { get; set; }
    }
}
