namespace MelvoZa.FDFS
{
    /// <summary>
    /// A stored file (file entity): its path inside the storages, the storage that holds it and its size.
    /// </summary>
    public class EDoc2FileEntityInfo
    {
        public string FileEntityId { get; set; }

        public int StorageId { get; set; }

        public long FileSize { get; set; }
    }
}
