namespace MelvoZa.Document
{
    /// <summary>
    /// One page of a folder's children as the backup engine is handed them.
    /// </summary>
    public class IDocListInfoFuseBackup : IDocListInfo
    {
    }
}
