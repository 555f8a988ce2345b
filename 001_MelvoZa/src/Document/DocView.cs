namespace MelvoZa.Document
{
    /// <summary>
    /// The list views of the document store.
    /// </summary>
    public class DocView
    {
        /// <summary>
        /// A list view a folder offers.
        /// </summary>
        public class DocViewInfo
        {
            public string ViewName { get; set; }

            public int EntryId { get; set; }

            public int EntryType { get; set; }

            public string ConfigString { get; set; }

            public bool IsDefault { get; set; }
        }
    }
}
