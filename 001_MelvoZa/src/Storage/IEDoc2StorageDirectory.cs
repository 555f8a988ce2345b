namespace MelvoZa.Storage
{
    /// <summary>
    /// A directory of a storage server.
    /// </summary>
    public class IEDoc2StorageDirectory
    {
        /// <summary>
        /// The directory's path on disk.
        /// </summary>
        public string DirPath { get; set; }
    }
}
