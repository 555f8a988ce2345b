namespace MelvoZa.Document
{
    /// <summary>
    /// A publication of files.
    /// </summary>
    public interface IEDoc2FilePublish
    {
    }
}
