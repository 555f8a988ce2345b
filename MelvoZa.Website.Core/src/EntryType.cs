namespace MelvoZa.Website
{
    /// <summary>
    /// The kinds of entries that document views and logs refer to.
    /// </summary>
    public enum EntryType
    {
        Folder = 1,

        /// <summary>
        /// Permission sets of documents and their versions.
        /// </summary>
        Category = 2,

        /// <summary>
        /// Permission sets given to users on folders.
        /// </summary>
        User = 3
    }
}
