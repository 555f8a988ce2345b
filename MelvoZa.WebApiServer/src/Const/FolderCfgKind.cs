namespace MelvoZa.WebApiServer.Const
{
    /// <summary>
    /// The kinds of per-folder settings.
    /// </summary>
    public enum FolderCfgKind
    {
        EnabledFolderTypeSet = 2
    }
}
