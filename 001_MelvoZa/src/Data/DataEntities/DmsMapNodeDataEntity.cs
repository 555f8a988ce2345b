using System.ComponentModel.DataAnnotations;
using MelvoZa.KnowledgeMap;

namespace MelvoZa.Data.DataEntities
{
    /// <summary>
    /// A node of the knowledge map (table DmsMapNode); MnParentId 0 at the top.
    /// </summary>
    public class DmsMapNodeDataEntity : IMapNodeEntity
    {
        [Key]
        public int MnId { get; set; }

        public string MnName { get; set; }

        [StringLength(4000)]
        public string MnData { get; set; }

        public int MnType { get; set; }

        public int MnParentId { get; set; }
    }

    /// <summary>
    /// A member's permission on a node of the knowledge map (table DmsMapNodeMember).
    /// </summary>
    public class DmsMapNodeMemberDataEntity : IMapNodeMemberEntity
    {
        [Key]
        public int MnmId { get; set; }

        public int MnId { get; set; }

        public int MnmMemberId { get; set; }

        public int MnmMemberType { get; set; }

        public int MnmPermission { get; set; }
    }
}
