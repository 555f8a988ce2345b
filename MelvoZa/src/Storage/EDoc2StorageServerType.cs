namespace MelvoZa.Storage
{
    /// <summary>
    /// Kinds of storage server: a folder on this server's disk, or a shared folder on the network.
    /// </summary>
    public enum EDoc2StorageServerType
    {
        Local = 0,
        Network = 1
    }
}
