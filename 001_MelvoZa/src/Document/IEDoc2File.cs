namespace MelvoZa.Document
{
    /// <summary>
    /// A file of the document store.
    /// </summary>
    public interface IEDoc2File
    {
    }
}
