using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace MelvoZa.Data.DataEntities
{
    /// <summary>
    /// A file that the backup engine has backed up (table DmsFileFuseBackup): by whom, with which engine, when.
    /// </summary>
    public class DmsFileFuseBackupDataEntity
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        public int FileId { get; set; }

        public int OperatorId { get; set; }

        public int Engine { get; set; }

        public DateTime CompleteTime { get; set; }
    }
}
