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

        /// <summary>
        /// The standard list view: its ConfigString holds the order of the list as the list arguments write it,
        /// &lt;SortInfoName&gt;basic:name&lt;/SortInfoName&gt;&lt;SortDesc&gt;false&lt;/SortDesc&gt; (by name, rising, for what it leaves out).
        /// </summary>
        public class StandardDocViewInfo : DocViewInfo
        {
            public string ViewType { get; set; }

            public StandardDocViewConfig Config
            {
                get
                {
                    System.Xml.Linq.XElement config = System.Xml.Linq.XElement.Parse("<Config>" + ConfigString + "</Config>");
                    return new StandardDocViewConfig
                    {
                        SortInfoName = (string)config.Element("SortInfoName") ?? "basic:name",
                        SortDesc = string.Equals((string)config.Element("SortDesc"), "true", System.StringComparison.OrdinalIgnoreCase)
                    };
                }
            }
        }

        public class StandardDocViewConfig
        {
            public string SortInfoName { get; set; }

            public bool SortDesc { get; set; }
        }
    }
}
