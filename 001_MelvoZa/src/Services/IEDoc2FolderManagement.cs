namespace MelvoZa.Services
{
    /// <summary>
    /// Folder operations: paths, permission, version strategy.
    /// </summary>
    public interface IEDoc2FolderManagement
    {
    }
}
