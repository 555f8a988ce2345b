namespace MelvoZa.FDFS.Storage
{
    /// <summary>
    /// A setting of a storage (for a local storage its mount type and path).
    /// </summary>
    public class EDoc2RegionStorageConfig
    {
        public string ConfigName { get; set; }

        public string Value { get; set; }
    }
}
