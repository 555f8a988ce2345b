namespace MelvoZa.Package.Log
{
    /// <summary>
    /// A log that lines of information are written to.
    /// </summary>
    public interface ILog
    {
        void Info(string message);
    }
}
