using System.ComponentModel.DataAnnotations;

namespace MelvoZa.Data.DataEntities
{
    /// <summary>
    /// Links a folder or a file to a record of a metadata type.
    /// </summary>
    public class DmsEntityMetaMapDataEntity
    {
        [Key]
        public string id { get; set; }

        public int entityType { get; set; }

        public int entityId { get; set; }

        public string metaTypeId { get; set; }

        public string metaRecordId { get; set; }

        public int metaStrategy { get; set; }
    }
}
