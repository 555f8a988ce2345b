namespace MelvoZa.Document
{
    /// <summary>
    /// A top folder as the backup engine sees it.
    /// </summary>
    public class IEDoc2FolderFuseBackupSimple : IEDoc2FolderSecurityScanSimple
    {
    }
}
