using System;
using System.ComponentModel.DataAnnotations;

namespace MelvoZa.Data.DataEntities
{
    /// <summary>
    /// A local control of the security scan (table DmsScanLocalControl).
    /// </summary>
    public class DmsScanLocalControlDataEntity
    {
        [Key]
        public int ScanLocalControlId { get; set; }

        [StringLength(4000)]
        public string UserScope { get; set; }

        [StringLength(4000)]
        public string AllowAccessPaths { get; set; }

        [StringLength(4000)]
        public string AllowAccessProcess { get; set; }

        [StringLength(4000)]
        public string DisallowedAccessType { get; set; }

        public bool IsEnabled { get; set; }

        public int CreateOperator { get; set; }

        public DateTime CreateTime { get; set; }

        public int ModifyOperator { get; set; }

        public DateTime ModifyTime { get; set; }
    }
}
