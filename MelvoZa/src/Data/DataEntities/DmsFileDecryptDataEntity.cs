using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace MelvoZa.Data.DataEntities
{
    /// <summary>
    /// The decryption record of a file version (table DmsFileDecrypt): its state and where the decrypted copy lies.
    /// </summary>
    public class DmsFileDecryptDataEntity
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        public int FileVerId { get; set; }

        public string FileName { get; set; }

        public int RegionId { get; set; }

        public int StorageId { get; set; }

        public string StoragePath { get; set; }

        public string DecryptIP { get; set; }

        public int DecryptState { get; set; }

        [StringLength(2000)]
        public string DecryptError { get; set; }

        public DateTime? DecStartTime { get; set; }

        public DateTime? DecEndTime { get; set; }
    }
}
