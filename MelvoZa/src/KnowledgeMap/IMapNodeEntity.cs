namespace MelvoZa.KnowledgeMap
{
    /// <summary>
    /// A node of the knowledge map: its name, kind, data, parent and creator, and the current user's permission on it.
    /// </summary>
    public class IMapNodeEntity
    {
        public int MnId { get; set; }

        public string MnName { get; set; }

        public int MnType { get; set; }

        public string MnData { get; set; }

        public int MnParentId { get; set; }

        public int UserId { get; set; }

        public int MnmPermission { get; set; }
    }
}
