namespace MelvoZa.Encryption
{
    /// <summary>
    /// The encryption engine downloads go through. No engine is installed on this server, so EncryptInfo is
    /// null and downloads are written as they are stored.
    /// </summary>
    public class EncryptedEngine
    {
        public EncryptInfo EncryptInfo { get; private set; }

        /// <summary>
        /// Starts the engine's library before it packs a file; with no engine there is nothing to start.
        /// </summary>
        public void CreateInstance()
        {
        }
    }
}
