namespace MelvoZa.Search
{
    /// <summary>
    /// A search server (site) that indexes the instance's documents.
    /// </summary>
    public class IEDoc2IndexSite
    {
        public string InstanceId { get; set; }

        public int SiteId { get; set; }

        public int ParentSiteId { get; set; }

        public string ParentSiteUrl { get; set; }

        public bool SiteIsmaster { get; set; }

        /// <summary>
        /// 1 when the server answers, 0 when not.
        /// </summary>
        public int SiteState { get; set; }

        public string SiteUrl { get; set; }
    }
}
