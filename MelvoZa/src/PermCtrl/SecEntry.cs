namespace MelvoZa.PermCtrl
{
    /// <summary>
    /// The security category and level given to a folder or file (EntryType, EntryId).
    /// </summary>
    public class SecEntry
    {
        public int EntryType { get; set; }

        public int EntryId { get; set; }

        public int CateId { get; set; }

        public int EntryLevel { get; set; }
    }
}
