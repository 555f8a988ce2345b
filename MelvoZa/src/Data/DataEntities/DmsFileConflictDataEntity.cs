using System;
using System.ComponentModel.DataAnnotations;

namespace MelvoZa.Data.DataEntities
{
    /// <summary>
    /// A file conflict (IEDoc2FileConflict).
    /// </summary>
    public class DmsFileConflictDataEntity
    {
        [Key]
        public int ConflictId { get; set; }

        public int UserId { get; set; }

        public int OriginalFileId { get; set; }

        public int OriginalFileVerId { get; set; }

        public string ClientIP { get; set; }

        public int ClientType { get; set; }

        public string MacAddress { get; set; }

        public int ConflictFileId { get; set; }

        public int ConflictType { get; set; }

        public DateTime ConflictCreateTime { get; set; }
    }
}
