namespace MelvoZa.Security
{
    /// <summary>
    /// The security strategy set on a folder; its files follow it.
    /// </summary>
    public class FolderSecurityStrategy : SecurityStrategy
    {
        public int FolderId { get; set; }
    }
}
