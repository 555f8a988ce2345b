namespace MelvoZa.Document
{
    /// <summary>
    /// The list of folders and files a search fills.
    /// </summary>
    public class DocListInfo : IDocListInfo
    {
    }
}
