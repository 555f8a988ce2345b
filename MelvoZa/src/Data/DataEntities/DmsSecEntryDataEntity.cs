using System.ComponentModel.DataAnnotations;

namespace MelvoZa.Data.DataEntities
{
    /// <summary>
    /// The security category and level of a folder or file (table DmsSecEntry).
    /// </summary>
    public class DmsSecEntryDataEntity
    {
        [Key]
        public int Id { get; set; }

        public int EntryType { get; set; }

        public int EntryId { get; set; }

        public int CateId { get; set; }

        public int EntryLevel { get; set; }
    }
}
