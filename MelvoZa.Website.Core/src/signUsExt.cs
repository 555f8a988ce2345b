namespace MelvoZa.Website
{
    /// <summary>
    /// Texts of the download pages.
    /// </summary>
    public static class signUsExt
    {
        /// <summary>
        /// Told when some files of a batch may no longer be downloaded; "@@number" is their count.
        /// </summary>
        public const string ZipFilesNotEnough = "and @@number other file(s) have no downloads left";
    }
}
