namespace MelvoZa.Message
{
    /// <summary>
    /// The instance messages that ask for a file's content to be indexed again.
    /// </summary>
    public enum EOperateType
    {
        /// <summary>
        /// A file of a batch re-index, its state set to waiting.
        /// </summary>
        BATCH_INDEX_FILE_BEFORE = 1,

        /// <summary>
        /// A file of an archive (ERMS) whose index is restored.
        /// </summary>
        RESTORE_ERMS_FILE_INDEX = 2
    }
}
