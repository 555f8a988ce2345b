namespace MelvoZa.KnowledgeMap
{
    /// <summary>
    /// A member's permission on a node of the knowledge map.
    /// </summary>
    public interface IMapNodeMemberEntity
    {
        int MnmId { get; }

        int MnId { get; }

        int MnmMemberId { get; }

        int MnmMemberType { get; }

        int MnmPermission { get; }
    }
}
