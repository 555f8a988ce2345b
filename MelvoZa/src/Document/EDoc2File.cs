namespace MelvoZa.Document
{
    /// <summary>
    /// Constants of the document store's files.
    /// </summary>
    public class EDoc2File
    {
        public enum FileTypeEnum
        {
            File = 2,
            ShortCut = 32
        }

        /// <summary>
        /// The states of a file that stop moving or deleting it (checked out, drawing in progress).
        /// </summary>
        public enum FileStatus
        {
            Normal = 0,
            StatusCheckout = 16,
            StatusDwg = 8
        }
    }
}
