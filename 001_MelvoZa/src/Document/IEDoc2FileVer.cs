namespace MelvoZa.Document
{
    /// <summary>
    /// A version of a file.
    /// </summary>
    public interface IEDoc2FileVer
    {
    }
}
