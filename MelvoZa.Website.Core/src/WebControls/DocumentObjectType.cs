namespace MelvoZa.Website.WebControls
{
    /// <summary>
    /// The kinds of document objects (IEDoc2File.FileType); a shortcut is 32.
    /// </summary>
    public enum DocumentObjectType
    {
        EDocFileShortCut = 32
    }

    /// <summary>
    /// What a shortcut points at (its entry type): a folder (1) or a file (2).
    /// </summary>
    public class public_value
    {
        public enum TDocumentObjectType
        {
            enObject_Folder = 1,
            enObject_File = 2
        }
    }
}
