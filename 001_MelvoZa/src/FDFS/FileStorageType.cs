namespace MelvoZa.FDFS
{
    /// <summary>
    /// Kinds of stored file (original, converted ...).
    /// </summary>
    public enum FileStorageType
    {
    }
}
