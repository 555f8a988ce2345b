using System;
using System.ComponentModel.DataAnnotations;

namespace MelvoZa.Data.DataEntities
{
    /// <summary>
    /// An upgrading strategy of a kind of client.
    /// </summary>
    public class DmsUpgradingStrategyDataEntity
    {
        [Key]
        public string Strategyid { get; set; }

        public int DistributionType { get; set; }

        public int StrategyType { get; set; }

        public string Version { get; set; }

        [StringLength(4000)]
        public string StrategyContent { get; set; }

        public DateTime ReleaseTime { get; set; }

        [StringLength(4000)]
        public string Remarks { get; set; }

        public int Level { get; set; }
    }
}
