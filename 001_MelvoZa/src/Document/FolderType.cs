namespace MelvoZa.Document
{
    /// <summary>
    /// The entry type of a folder in the settings kept per entry (a process strategy's entry type).
    /// </summary>
    public enum FolderType
    {
        Folder = 1
    }
}
