using System.ComponentModel.DataAnnotations;

namespace MelvoZa.Data.DataEntities
{
    /// <summary>
    /// A member's permission on a metadata type (AttrId empty) or on one of its attributes.
    /// </summary>
    public class DmsMetaPermDataEntity
    {
        [Key]
        public string PermId { get; set; }

        public string TypeId { get; set; }

        public string AttrId { get; set; }

        public int MemberType { get; set; }

        public int MemberId { get; set; }

        public int PermData { get; set; }
    }
}
