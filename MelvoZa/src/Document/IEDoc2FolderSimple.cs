namespace MelvoZa.Document
{
    /// <summary>
    /// A folder as a page of the folder tree names it.
    /// </summary>
    public class IEDoc2FolderSimple
    {
        public int FolderId { get; set; }

        public string FolderName { get; set; }

        public string FolderPath { get; set; }

        public int FolderType { get; set; }
    }
}
