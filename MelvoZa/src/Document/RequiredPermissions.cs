namespace MelvoZa.Document
{
    /// <summary>
    /// Permission bits on a document.
    /// </summary>
    public enum RequiredPermissions
    {
        None = 0
    }
}
