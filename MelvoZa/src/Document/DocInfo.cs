namespace MelvoZa.Document
{
    /// <summary>
    /// The columns of a document list.
    /// </summary>
    public class DocInfo
    {
        /// <summary>
        /// One column: its data type, name ("basic:name" ...), title, width and remark.
        /// </summary>
        public class DocInfoItem
        {
            public string DataType { get; set; }

            public string Name { get; set; }

            public string Title { get; set; }

            public int Width { get; set; }

            public string Remark { get; set; }
        }
    }
}
