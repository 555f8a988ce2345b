namespace MelvoZa.Document
{
    /// <summary>
    /// A folder of the document store.
    /// </summary>
    public interface IEDoc2Folder
    {
    }
}
