namespace MelvoZa.Document
{
    /// <summary>
    /// A folder's size and child counts as they were counted.
    /// </summary>
    public class FolderSizeChildCacheEntity : IFolderSizeChildCacheEntity
    {
        public long FolderSize { get; set; }

        public int ChildFiles { get; set; }

        public int ChildFolders { get; set; }

        public int ChildFolderCurr { get; set; }

        public int ChildFileCurr { get; set; }
    }
}
