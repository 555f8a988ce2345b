namespace MelvoZa.CustomEvent
{
    /// <summary>
    /// A custom operation set on a folder (EntryType 1) or a file (2): the address it opens, and whether it opens in a new window.
    /// </summary>
    public class CustomEventInfo
    {
        public int EventId { get; set; }

        public int EntryId { get; set; }

        public int EntryType { get; set; }

        public string EventName { get; set; }

        public string EventUrl { get; set; }

        public bool NewWindow { get; set; }
    }
}
