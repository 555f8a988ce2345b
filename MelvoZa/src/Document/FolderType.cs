namespace MelvoZa.Document
{
    /// <summary>
    /// The entry type of a folder in the settings kept per entry (a process strategy's entry type).
    /// </summary>
    public enum FolderType
    {
        Folder = 1,

        /// <summary>
        /// A form's folder and a workflow's folder (folder types 4 and 8, which the favorites leave out).
        /// </summary>
        FORM = 4,
        WORKFLOW = 8
    }
}
