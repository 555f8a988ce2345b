using System.ComponentModel.DataAnnotations;
using MelvoZa.KnowledgeMap;

namespace MelvoZa.Data.DataEntities
{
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
