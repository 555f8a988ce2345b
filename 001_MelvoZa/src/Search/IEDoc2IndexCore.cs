using System.ComponentModel.DataAnnotations;

namespace MelvoZa.Search
{
    /// <summary>
    /// An index store (core) of a search site, with its state and the most documents it takes.
    /// </summary>
    public class IEDoc2IndexCore
    {
        [Key]
        public int CoreId { get; set; }

        public string CoreName { get; set; }

        public int CoreState { get; set; }

        public int CoreMaxcount { get; set; }

        public int SiteId { get; set; }
    }
}
