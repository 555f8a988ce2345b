namespace MelvoZa.Security
{
    /// <summary>
    /// The security strategy of the QY content safety engine set on a folder.
    /// </summary>
    public class FolderQySecurityStrategy : SecurityStrategy
    {
        public int FolderId { get; set; }
    }
}
