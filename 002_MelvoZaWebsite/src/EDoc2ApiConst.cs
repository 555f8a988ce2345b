namespace MelvoZa.Website
{
    /// <summary>
    /// Constants of the website API.
    /// </summary>
    public static class EDoc2ApiConst
    {
        /// <summary>
        /// The key of the values that preview addresses carry encrypted.
        /// </summary>
        public const string PreviewEncryptKey = "MelvoZa8";
    }
}
