using System;
using System.Collections.Generic;

namespace MelvoZa.Dto.Org
{
    /// <summary>
    /// Which clients of a kind are offered a version: StrategyContent is JSON naming an address range ("IP":
    /// "first-last") or users and departments ("userIds", "detpIds", comma-separated numbers).
    /// </summary>
    public class EDoc2UpgradingStrategy
    {
        public string Strategyid { get; set; }

        public int DistributionType { get; set; }

        /// <summary>
        /// The kind of client (as in ProudctType).
        /// </summary>
        public int StrategyType { get; set; }

        public string Version { get; set; }

        public string StrategyContent { get; set; }

        public DateTime ReleaseTime { get; set; }

        public string Remarks { get; set; }

        public int Level { get; set; }

        /// <summary>
        /// For a custom push: the users and departments it goes to, by id, and their names, each followed by ','.
        /// </summary>
        public Dictionary<int, string> userInfo { get; set; }

        public Dictionary<int, string> detpartInfo { get; set; }

        public string name { get; set; }
    }
}
