using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace MelvoZa.Data.DataEntities
{
    /// <summary>
    /// A permission type as the permission dialogs list it: its mask and place (table DmsDocPermissionType).
    /// </summary>
    public class DmsDocPermissionTypeDataEntity
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        public int PermissionType { get; set; }

        public int PermissionMask { get; set; }

        public int DisplayOrder { get; set; }
    }
}
