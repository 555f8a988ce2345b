using System;
using System.ComponentModel.DataAnnotations;

namespace MelvoZa.Data.DataEntities
{
    /// <summary>
    /// The encryption of a file version (EDoc2Encryption).
    /// </summary>
    public class DmsEncryptionDataEntity
    {
        [Key]
        public int Id { get; set; }

        public int FileId { get; set; }

        public int FileVerId { get; set; }

        public int RegionId { get; set; }

        public int FileState { get; set; }

        public int EncryptState { get; set; }

        public DateTime CreateTime { get; set; }
    }
}
