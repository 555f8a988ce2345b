namespace MelvoZa.Document
{
    /// <summary>
    /// How a folder numbers new versions: 0 overlays the latest version, 1 is a major upgrade, 2 a minor one.
    /// </summary>
    public class IVersionStrategy
    {
        public int VersionType { get; set; }
    }
}
