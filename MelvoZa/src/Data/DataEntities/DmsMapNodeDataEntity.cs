using System.ComponentModel.DataAnnotations;

namespace MelvoZa.Data.DataEntities
{
    /// <summary>
    /// A node of the knowledge map (table DmsMapNode).
    /// </summary>
    public class DmsMapNodeDataEntity
    {
        [Key]
        public int MnId { get; set; }

        public string MnName { get; set; }

        public int MnType { get; set; }

        [StringLength(4000)]
        public string MnData { get; set; }

        public int MnParentId { get; set; }

        public int UserId { get; set; }
    }
}
