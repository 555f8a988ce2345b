namespace MelvoZa.Services
{
    /// <summary>
    /// Operation logs.
    /// </summary>
    public interface ILogManagement
    {
    }
}
