using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace MelvoZa.Data.DataEntities
{
    /// <summary>
    /// The security strategy of a folder (table DmsFolderSecurityStrategy).
    /// </summary>
    public class DmsFolderSecurityStrategyDataEntity
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        public int FolderId { get; set; }

        public bool Enabled { get; set; }

        public bool EncryptSvrFile { get; set; }

        public bool MustOnline { get; set; }

        public int CiphertextOutwardPolicy { get; set; }

        public DateTime StartTime { get; set; }

        public DateTime ExpiredTime { get; set; }

        public int ValidateType { get; set; }

        public string IpRange { get; set; }

        public string MacAddress { get; set; }
    }
}
