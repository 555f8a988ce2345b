namespace MelvoZa.Document
{
    /// <summary>
    /// A folder's size and child counts.
    /// </summary>
    public interface IFolderSizeChildCacheEntity
    {
        long FolderSize { get; }

        int ChildFiles { get; }

        int ChildFolders { get; }

        int ChildFolderCurr { get; }

        int ChildFileCurr { get; }
    }
}
