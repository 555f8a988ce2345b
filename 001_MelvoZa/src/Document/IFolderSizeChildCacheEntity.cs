namespace MelvoZa.Document
{
    /// <summary>
    /// A folder's size and child counts.
    /// </summary>
    public interface IFolderSizeChildCacheEntity
    {
    }
}
