namespace MelvoZa.Dto.Search
{
    /// <summary>
    /// One value of a facet of a search (a folder path, an extension, a date range) and how many hits have it.
    /// </summary>
    public class FacetField
    {
        public string Name { get; set; }

        public int Count { get; set; }
    }

    /// <summary>
    /// One clause of a search: its field, its text and how it counts (MUST, SHOULD or MUST_NOT).
    /// </summary>
    public class IEDoc2SearchClause
    {
        public string Occur { get; set; }

        public string Field { get; set; }

        public string Text { get; set; }
    }
}
