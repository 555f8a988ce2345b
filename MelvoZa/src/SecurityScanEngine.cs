namespace MelvoZa
{
    /// <summary>
    /// A security scan engine (antivirus) that may scan the files, by number.
    /// </summary>
    public class SecurityScanEngine
    {
        public int Engine { get; set; }

        public string Name { get; set; }

        public bool Enable { get; set; }
    }
}
