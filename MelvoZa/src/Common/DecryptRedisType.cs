namespace MelvoZa.Common
{
    /// <summary>
    /// Redis list keys of the decryption jobs.
    /// </summary>
    public static class DecryptRedisType
    {
        /// <summary>
        /// Decrypted files waiting to be stored for preview.
        /// </summary>
        public const string PreviewDecrypt = "PreviewDecrypt";
    }
}
