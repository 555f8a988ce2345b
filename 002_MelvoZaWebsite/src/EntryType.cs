namespace MelvoZa.Website
{
    /// <summary>
    /// The kinds of entries that document views and logs refer to.
    /// </summary>
    public enum EntryType
    {
        Folder = 1
    }
}
