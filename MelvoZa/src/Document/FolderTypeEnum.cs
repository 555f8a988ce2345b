namespace MelvoZa.Document
{
    /// <summary>
    /// The kinds of folders (IEDoc2Folder.FolderType).
    /// </summary>
    public enum FolderTypeEnum
    {
        PublicFolder = 1
    }
}
