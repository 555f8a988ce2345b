namespace MelvoZa.Search
{
    /// <summary>
    /// The index state of a file, its content or a folder.
    /// </summary>
    public enum EFileIndexState
    {
        Waiting = 1,
        Normal = 2,
        Failed = 4,

        /// <summary>
        /// Content that is not indexed: an empty file or a type whose text is not read.
        /// </summary>
        NotSupport = 5
    }
}
