namespace MelvoZa.KnowledgeMap
{
    /// <summary>
    /// A node of the knowledge map: its name, type, data and parent node.
    /// </summary>
    public interface IMapNodeEntity
    {
        int MnId { get; }

        string MnName { get; }

        string MnData { get; }

        int MnType { get; }

        int MnParentId { get; }
    }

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
