namespace MelvoZa.Services
{
    /// <summary>
    /// Where each file version is stored.
    /// </summary>
    public interface IFDFSManagement
    {
    }
}
