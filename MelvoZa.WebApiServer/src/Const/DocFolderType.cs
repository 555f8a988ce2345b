namespace MelvoZa.WebApiServer.Const
{
    /// <summary>
    /// The kind of folder tree the client shows ("folderType").
    /// </summary>
    public enum DocFolderType
    {
        OrginazitionFolder = 1,
        PublicFolder = 2,
        PersonalFolder = 4
    }
}
