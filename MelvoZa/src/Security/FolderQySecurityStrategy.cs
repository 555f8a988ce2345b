namespace MelvoZa.Security
{
    /// <summary>
    /// The security strategy of the QY content safety engine set on a folder.
    /// </summary>
    public class FolderQySecurityStrategy : SecurityStrategy
    {
        public int FolderId { get; set; }

        /// <summary>
        /// Whether the folder's conditional permissions hold for files uploaded to the server too.
        /// </summary>
        public bool EnabledupSvrFile { get; set; }
    }
}
