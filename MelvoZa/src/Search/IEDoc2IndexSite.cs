namespace MelvoZa.Search
{
    /// <summary>
    /// A site of the search index: its address, whether it is the master, its state and its parent site.
    /// </summary>
    public class IEDoc2IndexSite
    {
        public int SiteId { get; set; }

        public bool SiteIsmaster { get; set; }

        public int SiteState { get; set; }

        public string SiteUrl { get; set; }

        public int ParentSiteId { get; set; }

        public string ParentSiteUrl { get; set; }

        public string InstanceId { get; set; }
    }
}
