using System.ComponentModel.DataAnnotations;

namespace MelvoZa.Data.DataEntities
{
    /// <summary>
    /// A site of the search index (table DmsIndexSite).
    /// </summary>
    public class DmsIndexSiteDataEntity
    {
        [Key]
        public int SiteId { get; set; }

        public bool SiteIsmaster { get; set; }

        public int SiteState { get; set; }

        public string SiteUrl { get; set; }

        public int ParentSiteId { get; set; }
    }
}
