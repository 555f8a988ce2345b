namespace MelvoZa.Common
{
    /// <summary>
    /// Result codes of the document calls.
    /// </summary>
    public enum EDocErrorCode
    {
        Success = 0,
        Unsuccessful = 1,
        /// <summary>
        /// A name or argument the call refuses (empty, or with a character a name can't hold).
        /// </summary>
        InvalidArgument = 2,
        /// <summary>
        /// A folder of that name is already in the folder.
        /// </summary>
        DuplicatedObject = 806,
        /// <summary>
        /// The target folder is missing, deleted, or the moved folder itself or one of its subfolders.
        /// </summary>
        InvalidTargetFolder = 2009,
        ExistsFileEditInSubsequentVersion = 3041,
        CheckInVersionExists = 3042
    }
}
