namespace MelvoZa.WebApiServer.Const
{
    /// <summary>
    /// The entry kind the client's lists show in "type".
    /// </summary>
    public enum ClassType
    {
        PublicFolder = 1,
        File = 2,
        Folder = 4
    }
}
