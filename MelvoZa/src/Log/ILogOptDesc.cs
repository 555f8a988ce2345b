namespace MelvoZa.Log
{
    /// <summary>
    /// An operation log entry read for its description (OptContent): who did what to which file.
    /// </summary>
    public interface ILogOptDesc : ILogOperation
    {
    }
}
