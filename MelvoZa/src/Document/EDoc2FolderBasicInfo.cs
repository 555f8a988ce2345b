namespace MelvoZa.Document
{
    /// <summary>
    /// The basic information of a folder: its number, name and parent.
    /// </summary>
    public class EDoc2FolderBasicInfo
    {
        public int FolderId { get; set; }

        public string FolderName { get; set; }

        public int ParentFolderId { get; set; }
    }
}
