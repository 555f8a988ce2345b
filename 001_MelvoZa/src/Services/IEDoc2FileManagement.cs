namespace MelvoZa.Services
{
    /// <summary>
    /// File operations: versions, state, permission.
    /// </summary>
    public interface IEDoc2FileManagement
    {
    }
}
