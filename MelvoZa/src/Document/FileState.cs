namespace MelvoZa.Document
{
    /// <summary>
    /// A file's state as the file handlers set and test it: normal (EDoc2FileStatus.Normal), put in the online
    /// editor's recycle bin, or a draft of a capture not yet filed.
    /// </summary>
    public enum FileState
    {
        FILE_STATE_NORM = 0,

        /// <summary>
        /// Locked: checked out by a user (EDoc2FileStatus.CheckedOut).
        /// </summary>
        Lock = (int)EDoc2FileStatus.CheckedOut,
        FILE_STATE_RECYCLE = 4,
        FILE_STATE_CAPTURE_DRAFT = 5,

        /// <summary>
        /// Archived by a workflow (state 16, that the virtual drive's rename refuses too).
        /// </summary>
        Electricity = 16
    }

    /// <summary>
    /// The kind of a document entry the version calls are asked for.
    /// </summary>
    public enum FileType
    {
        FILE_TYPE_FILE = 0
    }

    /// <summary>
    /// Permission bits on a file that the file handlers test (-1, every permission, has them all).
    /// </summary>
    public enum PermFlag
    {
        Delete = 0x40,
        ManageFileVersion = 0x2000
    }
}
