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

        /// <summary>
        /// The client that met a file conflict (its code as the client sends it).
        /// </summary>
        public enum ConflictClientType
        {
        }

        /// <summary>
        /// The kind of a file conflict (its code as the client sends it).
        /// </summary>
        public enum ConflictType
        {
        }

        /// <summary>
        /// How a file version was made (IEDoc2FileVer.File_CreateType): an upload, or a draft the online editor
        /// keeps while it edits.
        /// </summary>
        public enum FileCreateType
        {
            Upload = 0,
            OnlineDraft = 1
        }
    }
}
