namespace MelvoZa.Document
{
    /// <summary>
    /// How a folder numbers new versions: 0 overlays the latest version, 1 is a major upgrade, 2 a minor one;
    /// how many major and minor versions are kept (-1: all), and the options of its check-out and publishing.
    /// </summary>
    public class IVersionStrategy
    {
        public int VersionType { get; set; }

        public int MainVersionCount { get; set; }

        public int SubVersionCount { get; set; }

        public bool NeedApprove { get; set; }

        public bool StrategyEnableMetaVer { get; set; }

        public bool VerStrategyCheckOut { get; set; }

        public bool AutoDelOldVers { get; set; }

        public int OverlayStrategy { get; set; }

        /// <summary>
        /// Minor versions (1.1, 1.2 ...) may be made.
        /// </summary>
        public bool EnbleSubVer { get; set; }

        public bool AutoPubNewFile { get; set; }
    }
}
