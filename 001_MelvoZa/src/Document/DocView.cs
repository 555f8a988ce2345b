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
        }
    }
}
