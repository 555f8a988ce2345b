using System;
using System.ComponentModel.DataAnnotations;

namespace MelvoZa.Data.DataEntities
{
    /// <summary>
    /// A client's report of installing an upgrade.
    /// </summary>
    public class Dms_installationLogDataEntity
    {
        [Key]
        public string Installid { get; set; }

        public string Strategyid { get; set; }

        public int ProductType { get; set; }

        public string User_account { get; set; }

        public string IpAddress { get; set; }

        public DateTime UpdateTime { get; set; }

        public int UpdateState { get; set; }

        [StringLength(4000)]
        public string Remarks { get; set; }
    }
}
