namespace MelvoZa.Document
{
    /// <summary>
    /// The kinds of file (FileType): a file, a shortcut (link) to a folder or file.
    /// </summary>
    public enum EM_Document_FileType
    {
        File = EDoc2File.FileTypeEnum.File,
        Link = EDoc2File.FileTypeEnum.ShortCut
    }
}
