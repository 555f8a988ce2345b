namespace MelvoZa.Search
{
    /// <summary>
    /// A document a full-text search found.
    /// </summary>
    public interface IEdoc2SearchResult
    {
    }
}
