namespace MelvoZa.Document
{
    /// <summary>
    /// A decryption job of a file version and its state.
    /// </summary>
    public class FileDecryptInfo
    {
        public int FileVerId { get; set; }

        public string FileName { get; set; }

        public int RegionId { get; set; }

        /// <summary>
        /// The shared storage that holds the decrypted file, and its path there.
        /// </summary>
        public int StorageId { get; set; }

        public string StoragePath { get; set; }

        public string DecryptIP { get; set; }

        public int DecryptState { get; set; }

        public string DecryptError { get; set; }

        public System.DateTime? DecStartTime { get; set; }

        public System.DateTime? DecEndTime { get; set; }
    }
}
