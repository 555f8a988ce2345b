using System.ComponentModel.DataAnnotations;

namespace MelvoZa.Data.DataEntities
{
    /// <summary>
    /// The version strategy set on a folder; it holds for the folders below it that have none of their own.
    /// MainVersionCount and SubVersionCount are how many major and minor versions a file keeps (-1: all).
    /// </summary>
    public class DmsVersionStrategyDataEntity
    {
        [Key]
        public int Id { get; set; }

        public int FolderId { get; set; }

        public int VersionType { get; set; }

        public int MainVersionCount { get; set; }

        public int SubVersionCount { get; set; }

        public bool NeedApprove { get; set; }

        public bool StrategyEnableMetaVer { get; set; }

        public bool VerStrategyCheckOut { get; set; }

        public bool AutoDelSubVer { get; set; }

        public bool AutoDelVer { get; set; }

        public bool AutoPubNewFile { get; set; }

        public bool AutoDelOldVers { get; set; }

        public int OverlayStrategy { get; set; }

        public bool EnbleSubVer { get; set; }
    }
}
