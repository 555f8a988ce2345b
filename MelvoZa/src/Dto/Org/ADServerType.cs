namespace MelvoZa.Dto.Org
{
    /// <summary>
    /// The kind of directory server.
    /// </summary>
    public enum ADServerType
    {
        ActiveDirectory = 0
    }
}
