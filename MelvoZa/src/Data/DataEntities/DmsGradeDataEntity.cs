using System;
using System.ComponentModel.DataAnnotations;

namespace MelvoZa.Data.DataEntities
{
    /// <summary>
    /// A user's grade of a folder (EntryType 1) or file (2).
    /// </summary>
    public class DmsGradeDataEntity
    {
        [Key]
        public int GradeId { get; set; }

        public int EntryType { get; set; }

        public int EntryId { get; set; }

        public int UserId { get; set; }

        public int Grade { get; set; }

        public DateTime GradeTime { get; set; }
    }
}
