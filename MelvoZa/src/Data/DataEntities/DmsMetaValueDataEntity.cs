using System.ComponentModel.DataAnnotations;

namespace MelvoZa.Data.DataEntities
{
    /// <summary>
    /// The value of an attribute: on an object (ObjType, ObjId), or in a metadata record (RecordId).
    /// </summary>
    public class DmsMetaValueDataEntity
    {
        [Key]
        public int Id { get; set; }

        public string TypeId { get; set; }

        public string RecordId { get; set; }

        public int ObjType { get; set; }

        public int ObjId { get; set; }

        public int AttrId { get; set; }

        public string AttrPath { get; set; }

        [StringLength(65535)]
        public string AttrValue { get; set; }
    }
}
