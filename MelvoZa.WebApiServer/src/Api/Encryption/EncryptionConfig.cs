namespace MelvoZa.Api.Encryption
{
    /// <summary>
    /// Keys of the file-encryption engine chosen by the environment variable ENCRYPTENGINE (Dse, Tipray, VtExt).
    /// </summary>
    public static class EncryptionConfig
    {
        public static string DseSecKey { get; set; }

        public static string TiprayKey { get; set; }

        public static string VtInitKey { get; set; }

        /// <summary>
        /// Sets up the Tipray engine and answers its key: none (null), as no such engine is installed on this server.
        /// </summary>
        public static string TiprayInit()
        {
            return null;
        }
    }
}
