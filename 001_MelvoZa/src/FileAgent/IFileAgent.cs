namespace MelvoZa.FileAgent
{
    /// <summary>
    /// Reads and writes stored files.
    /// </summary>
    public interface IFileAgent
    {
    }
}
