using System.ComponentModel.DataAnnotations;

namespace MelvoZa.Data.DataEntities
{
    /// <summary>
    /// A list view configured for an entry: a folder, or the favorites (EntryType 256) (table DmsDocView).
    /// </summary>
    public class DmsDocViewDataEntity
    {
        [Key]
        public int Id { get; set; }

        public int EntryType { get; set; }

        public int EntryId { get; set; }

        public string ViewName { get; set; }

        [StringLength(8000)]
        public string ConfigString { get; set; }

        public bool IsDefault { get; set; }
    }
}
