using System.ComponentModel.DataAnnotations;

namespace MelvoZa.Data.DataEntities
{
    /// <summary>
    /// The permission of one member on an organisation object, such as a department (table OrgPermissionModel).
    /// </summary>
    public class OrgPermissionModel
    {
        [Key]
        public int Id { get; set; }

        public int ObjectType { get; set; }

        public string ObjectId { get; set; }

        public string MemberId { get; set; }

        public int MemberType { get; set; }

        public long Value { get; set; }
    }
}
