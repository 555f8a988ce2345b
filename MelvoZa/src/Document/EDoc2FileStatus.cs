namespace MelvoZa.Document
{
    /// <summary>
    /// States of a file.
    /// </summary>
    public enum EDoc2FileStatus
    {
        Normal = 0,
        Uploading = 1,

        /// <summary>
        /// A user has checked the file out (its current operator): only that user changes its versions.
        /// </summary>
        CheckedOut = (int)EDoc2File.FileStatus.StatusCheckout,

        /// <summary>
        /// In the isolation area after a scan engine did not pass it (hidden from its folder until restored).
        /// </summary>
        Isolated = 3
    }
}
