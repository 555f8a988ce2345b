namespace MelvoZa.Encryption
{
    /// <summary>
    /// The encryption engine files are protected with.
    /// </summary>
    public class EncryptInfo
    {
        public string Name { get; set; }

        /// <summary>
        /// The address of the engine's service (the DRM engine packs files there).
        /// </summary>
        public string Uri { get; set; }
    }
}
