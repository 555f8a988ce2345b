using System.ComponentModel.DataAnnotations;

namespace MelvoZa.Data.DataEntities
{
    /// <summary>
    /// A custom operation of a folder or file (table DmsCustomEvent).
    /// </summary>
    public class DmsCustomEventDataEntity
    {
        [Key]
        public int EventId { get; set; }

        public int EntryId { get; set; }

        public int EntryType { get; set; }

        public string EventName { get; set; }

        [StringLength(2000)]
        public string EventUrl { get; set; }

        public bool NewWindow { get; set; }
    }
}
