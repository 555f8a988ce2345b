namespace MelvoZa.Document
{
    /// <summary>
    /// One page of a folder's children as a security scan engine is handed them.
    /// </summary>
    public class IDocListInfoSecurityScan : IDocListInfo
    {
    }
}
