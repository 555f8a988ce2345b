namespace MelvoZa.Document
{
    /// <summary>
    /// Permission bits on a document that the lists show as actions.
    /// </summary>
    public enum EnumPermission
    {
        Preview = 8,
        DownLoad = 32,
        DeleteFile = 2048
    }

    /// <summary>
    /// The kinds of entries of a list ("type" of a folder or a file map).
    /// </summary>
    public enum EnumFileType
    {
        Folder = 1,
        File = 2
    }
}
