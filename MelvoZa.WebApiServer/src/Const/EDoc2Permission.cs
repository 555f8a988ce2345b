namespace MelvoZa.WebApiServer.Const
{
    /// <summary>
    /// Permission bits of folders and files.
    /// </summary>
    public enum EDoc2Permission
    {
        SF_READ = 1
    }
}
