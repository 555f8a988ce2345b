namespace MelvoZa.Document
{
    /// <summary>
    /// The search engine of the instance (InstanceConfigInfo.SearchType), which sets the syntax of search strings.
    /// </summary>
    public enum SearchTypeEnum
    {
        LUCENE = 0,
        SQLSERVER = 1,
        LUCENENET = 2
    }
}
