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
            /// <summary>
            /// 0 for the default view, else the kind of object (a folder) whose view it is.
            /// </summary>
            public int EntryType { get; set; }

            public int EntryId { get; set; }

            public string ViewName { get; set; }

            public string ConfigString { get; set; }

            public bool IsDefault { get; set; }
        }
    }
}
