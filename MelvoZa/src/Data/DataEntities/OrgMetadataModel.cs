using System.ComponentModel.DataAnnotations;

namespace MelvoZa.Data.DataEntities
{
    /// <summary>
    /// The customised attributes (JSON) of an organisation object (table OrgMetadataModel).
    /// </summary>
    public class OrgMetadataModel
    {
        [Key]
        public int Id { get; set; }

        public string ObjectId { get; set; }

        public int MetadataType { get; set; }

        [StringLength(4000)]
        public string Value { get; set; }
    }
}
