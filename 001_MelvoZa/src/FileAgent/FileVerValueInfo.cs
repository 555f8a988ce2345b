namespace MelvoZa.FileAgent
{
    /// <summary>
    /// The new version made for an upload.
    /// </summary>
    public class FileVerValueInfo
    {
    }
}
