namespace MelvoZa.Search
{
    /// <summary>
    /// A core of an index site: its name, state and the most documents it takes.
    /// </summary>
    public class IEDoc2IndexCore
    {
        public int CoreId { get; set; }

        public string CoreName { get; set; }

        public int CoreState { get; set; }

        public long CoreMaxCount { get; set; }

        public int SiteId { get; set; }
    }
}
