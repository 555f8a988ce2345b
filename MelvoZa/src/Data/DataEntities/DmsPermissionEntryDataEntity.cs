using System.ComponentModel.DataAnnotations;

namespace MelvoZa.Data.DataEntities
{
    /// <summary>
    /// A permission of a member (a user or a group) on a named kind of object (table DmsPermissionEntry), as
    /// PermCtrl.PermissionEntry holds it: the speed limits of the virtual-drive client are of ObjectType "speedLimit".
    /// </summary>
    public class DmsPermissionEntryDataEntity
    {
        [Key]
        public int Id { get; set; }

        public string ObjectType { get; set; }

        public string ObjectId { get; set; }

        public int MemberType { get; set; }

        public string MemberId { get; set; }

        public string AssignerId { get; set; }

        public int PermissionValue { get; set; }

        [StringLength(4000)]
        public string PermissionStr { get; set; }
    }
}
